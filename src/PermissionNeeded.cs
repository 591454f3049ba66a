/*
 * Popup that registers its instance and, on confirm, has the song list, if present, prepare its
 * file selector.
 */
using UnityEngine;

public class PermissionNeeded : PopupUI
{
    public static PermissionNeeded instance;
    private void Awake()
    {
        instance = this;

    }
    public void Confirm()
    {
        if (SongList.instance != null)
        {
            SongList.instance.PrepareShowFileSelector(0f);
        }
    }
}
