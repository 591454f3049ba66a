/*
 * Shows a song's like and share counts and colours each button by whether the signed-in user's
 * likedList or sharedList holds the song's ID. SetValue must run before either click handler,
 * since it stores the song they act on. The handlers change the user's lists and then call
 * SetValue again to repaint.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialButtons : MonoBehaviour
{
    public Image likeBg;
    public Text likeCountText;
    public Image shareBg;
    public Text shareCountText;
    /// <summary>
    /// Set by the last SetValue call; the click handlers read these flags instead of checking the
    /// user's lists again.
    /// </summary>
    bool isLiked;
    bool isShared;
    Item song;

    public void SetValue(Item song)
    {
        this.song = song;
        shareCountText.text = song.shareCount.ToString();
        likeCountText.text = song.likeCount.ToString();

        // With no signed-in user, both buttons show the inactive colour.
        if (CoreUser.instance.user != null && CoreUser.instance.user.likedList.Contains(song.GetID()))
        {
            likeBg.color = Configuration.instance.likeActiveColor;
            likeCountText.color = Configuration.instance.likeActiveColor;
            isLiked = true;
        }
        else
        {
            likeBg.color = Configuration.instance.likeInactiveColor;
            likeCountText.color = Configuration.instance.likeInactiveColor;
            isLiked = false;
        }

        if (CoreUser.instance.user != null && CoreUser.instance.user.sharedList.Contains(song.GetID()))
        {
            shareBg.color = Configuration.instance.likeActiveColor;
            shareCountText.color = Configuration.instance.likeActiveColor;
            isShared = true;
        }
        else
        {
            shareBg.color = Configuration.instance.likeInactiveColor;
            shareCountText.color = Configuration.instance.likeInactiveColor;
            isShared = false;
        }
    }

    public void Share_Click()
    {
        // Sharing only ever adds: once shared, further clicks do nothing.
        if (!isShared && CoreUser.instance.user != null)
        {
            CoreUser.instance.user.SaveShare(song);
            SetValue(song);
        }
    }

    public void Like_Click()
    {
        if (CoreUser.instance.user == null)
            return;
        // Liking toggles, saving or removing depending on the cached state.
        if (!isLiked)
            CoreUser.instance.user.SaveLike(song);
        else
            CoreUser.instance.user.RemoveLike(song);
        SetValue(song);
    }
}
