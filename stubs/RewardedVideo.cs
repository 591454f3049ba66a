// Stand-in for the rewarded video ads SDK: shows nothing and reports the video watched to the end.
using System;

public static class RewardedVideo
{
    public static void Show(Action<bool> onFinished)
    {
        onFinished(true);
    }
}
