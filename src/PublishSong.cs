/*
 * Runs a popup for renaming, editing the notes of, publishing or deleting one local song, which
 * must be handed in through SetSong before Start runs. Start fills the name and notes fields from
 * the song and subscribes to login events so the login button and title can switch over.
 * Publish_Click checks login, a per-day upload count, the terms toggle and the SaveNotes rules, in
 * that order, before StartUpload sends the mp3 and then the custom binary file to Firebase
 * storage. CompleteUpload counts the upload and marks the song as published in PlayerPrefs. Every
 * status or help text goes through one shared overlay with Guide, Message and Message/Loading
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PublishSong : PopupUI
{
    /// <summary>
    /// Points at the most recently started popup; it is set in Start.
    /// </summary>
    public static PublishSong instance;
    public GameObject title;
    public GameObject facebookButton;
    public Toggle toggle;

    /// <summary>
    /// Kept so that OnDestroy can remove the same delegate that Start added to onLogged.
    /// </summary>
    CoreUser.LoggedHandler loggedHandler;

    Item song;
    //canvas
    public InputField inputFieldName;
    public InputField inputFieldNotes;

    FirebaseItem firebaseSong;
    public GameObject helpOverlay;

    /// <summary>
    /// Start reads song at once, so SetSong must be called first or every use of song here fails.
    /// </summary>
    private void Start()
    {
        instance = this;
        FirebaseSDK.instance.InitializeStorage();

        inputFieldName.text = song.name;
        // Loads the song's notes into NotesManager; the notes field below is filled from that
        // shared state, not from the song itself.
        NotesManager.instance.LoadNoteData(song, true);
        inputFieldNotes.text = NotesManager.instance.NotesToString();
        UpdateUI();
        loggedHandler = new CoreUser.LoggedHandler(UserLogged);
        CoreUser.instance.onLogged += loggedHandler;
    }

    public void SongName_Click()
    {
        inputFieldName.Select();
    }
    /// <summary>
    /// A logged-in user sees the title and no Facebook button; a guest sees the reverse.
    /// </summary>
    void UpdateUI()
    {
        if (CoreUser.instance.user != null)
        {
            title.SetActive(true);
            facebookButton.SetActive(false);
        }
        else
        {
            title.SetActive(false);
            facebookButton.SetActive(true);
        }
    }

    void UserLogged()
    {
        UpdateUI();
    }
    public void FacebookLogin_Click()
    {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }

    public void Publish_Click()
    {
        if (CoreUser.instance.user == null)
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("LOGIN_REQUIRE"), true);
            return;
        }

        // The counter key ends with today's date as yyyyMMdd, so each calendar day starts again
        // from 0 without any reset code. Uploads are refused once the count reaches the remote
        // maximum.
        if (PlayerPrefs.GetInt("Upload_Count" + System.DateTime.Now.ToString("yyyyMMdd"), 0) >= RemoteCfg.GetInt(RemoteCfg.Key.PublishSong_MaximumUploadPerDay))
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("UPLOAD_LIMITED"), true);
            return;
        }

        if (!toggle.isOn)
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("YOU_MUST_AGREE_TOS"), true);
            return;
        }

        // Validating and saving locally comes before the upload, so the uploaded data matches what
        // was saved.
        string error = SaveNotes();
        if (!string.IsNullOrEmpty(error))
        {
            OpenOverlayMessageAutoClose(error, true);
            return;
        }

        StartUpload();
    }

    /// <summary>
    /// Reads the whole mp3 into memory, then uploads it and, only after it succeeds, the custom
    /// binary file. Both files are named by the same item ID, with .mp3 and .bin.
    /// </summary>
    void StartUpload()
    {
        byte[] mp3 = RemoteFilesData.LoadFileBinary(song.GetLocalMp3Path());
        // Logs the size in millions of bytes; for example, 3,200,000 bytes logs 3.2.
        Debug.Log(mp3.Length / 1000000f);
        firebaseSong = new FirebaseItem(song);
        // Files of 5,000,000 bytes or more are refused without any upload.
        if (mp3.Length < 5000000)
        {
            string uploadingText = LocalizationManager.instance.GetLocalizedValue("UPLOADING");
            OpenOverlayMessage(uploadingText);
            FirebaseSDK.instance.UploadFirebase_Byte(mp3, firebaseSong.GetID() + ".mp3", (bool isDone, string result1) =>
            {
                if (isDone)
                {
                    FirebaseSDK.instance.UploadFirebase_Byte(
                        RemoteFilesData.LoadFileBinary(song.GetCustomMidiAbsolutePath()),
                            firebaseSong.GetID() + ".bin", (bool isDone2, string result2) =>
                            {
                                if (isDone2)
                                {
                                    CompleteUpload(true, result1, result2);
                                }
                                else
                                {
                                    // The binary file failed after the mp3 succeeded, so the mp3
                                    // is deleted and no half-published song is left behind. The
                                    // failure text result2 is passed as the first result because
                                    // CompleteUpload shows result1.
                                    CompleteUpload(false, result2);
                                    FirebaseSDK.instance.DeleteFile(firebaseSong.GetID() + ".mp3");
                                }
                            }, null);
                }
                else
                {
                    CompleteUpload(false, result1);
                }
            }, (float percent) =>
            {
                // The progress value is added straight after the localized text, with no space
                // between them.
                OpenOverlayMessage(uploadingText + percent + "%");
            });
        }
        else
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("FILE_SIZE_LIMIT"), true);
        }
    }

    /// <summary>
    /// On success, shows the success message, closes the whole popup after the delay and raises
    /// today's upload count. On failure, appends result1 to the localized failure text.
    /// </summary>
    void CompleteUpload(bool isSuccess, string result1 = null, string result2 = null)
    {
        if (isSuccess)
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("UPLOAD_SUCCESS"), false, true);
            IncreaseUploadCount();

            // A new Firebase record is saved only if the user does not already own this song ID
            // and the song's path has not been marked as published. Uploads that repeat this still
            // replace the files but add no second record.
            if (!CoreUser.instance.user.ownerList.Contains(song.GetID()))
            {
              if  (!IsPublished(song.path))
              {
                    firebaseSong.SaveNew();
              }
            }

            // Always sets the published flag on success, whether or not a record was saved.
            SetPublished(song.path);
        }
        else
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("UPLOAD_FAILED") + result1, true);
            Debug.Log(result1);
        }
    }

    /// <summary>
    /// Uses the same date-based key as the limit check in Publish_Click.
    /// </summary>
    int GetUploadCount()
    {
        return PlayerPrefs.GetInt("Upload_Count" + System.DateTime.Now.ToString("yyyyMMdd"), 0);
    }

    void IncreaseUploadCount()
    {
        PlayerPrefs.SetInt("Upload_Count" + System.DateTime.Now.ToString("yyyyMMdd"), GetUploadCount() + 1);
    }
    public void SetSong(Item song)
    {
        this.song = song;
    }

    public void SaveNotes_Click()
    {
        string error = SaveNotes();
        if (!string.IsNullOrEmpty(error))
        {
            OpenOverlayMessageAutoClose(error, true);
        }
        else
        {
            OpenOverlayMessageAutoClose(LocalizationManager.instance.GetLocalizedValue("SAVED"));
        }
    }

    /// <summary>
    /// Returns null when everything is saved, or else a localized error. The trimmed name must be 1
    /// to 30 characters long and there must be at least 10 notes. For example, "  My Song  " is
    /// trimmed to "My Song" (7 characters) and passes. Only when all checks pass are the name
    /// written to the local song list and the notes saved.
    /// </summary>
    public string SaveNotes()
    {
        // Parses the edited notes text first, so the note count below reflects what the user
        // typed.
        ValidTextField();
        string songName = inputFieldName.text;
        if (!string.IsNullOrEmpty(songName)) songName = songName.Trim();
        if (string.IsNullOrEmpty(songName) || songName.Length < 1)
        {
            return LocalizationManager.instance.GetLocalizedValue("SONG_NAME_NOT_EMPTY");
        }
        else if (songName.Length > 30)
        {
            return LocalizationManager.instance.GetLocalizedValue("SONG_NAME_IS_LIMIT");
        }
        else if (NotesManager.instance.noteDatas.Count < 10)
        {
            return LocalizationManager.instance.GetLocalizedValue("GUIDE_4");
        }
        else
        {
            RemoteFilesData.instance.localSongList[song.path].name = songName;
            RemoteFilesData.instance.SaveFileLocalSong();
            NotesManager.instance.SaveNotes();
            return null;
        }
    }

    /// <summary>
    /// Round-trips the field text through NotesManager, so the field then shows the parsed notes in
    /// their standard text form.
    /// </summary>
    public void ValidTextField()
    {
        NotesManager.instance.StringToNotes(inputFieldNotes.text);
        inputFieldNotes.text = NotesManager.instance.NotesToString();
    }

    /// <summary>
    /// Removes the song and its best score and star keys, then rebuilds the song list before
    /// closing.
    /// </summary>
    public void Delete_Click()
    {
        AnalyticHelper.FireEvent(FIRE_EVENT.LocalSong_Remove);
        RemoteFilesData.instance.RemoveSongLocal(song.path);
        PlayerPrefs.DeleteKey("bestscore" + song.path);
        PlayerPrefs.DeleteKey("beststars" + song.path);
        SongList.instance.BuidList();
        Close();
    }

    public void TOS_Click()
    {
        Application.OpenURL(RemoteCfg.GetString(RemoteCfg.Key.DMCA_Link));
    }

    /// <summary>
    /// With no message given, joins the four guide texts, each after a line break. The Guide child
    /// is shown and the Message child is hidden.
    /// </summary>
    public void OpenHelp(string message = null)
    {
        if (string.IsNullOrEmpty(message))
        {
            message = "\n" + LocalizationManager.instance.GetLocalizedValue("GUIDE_1");
            message += "\n" + LocalizationManager.instance.GetLocalizedValue("GUIDE_2");
            message += "\n" + LocalizationManager.instance.GetLocalizedValue("GUIDE_3");
            message += "\n" + LocalizationManager.instance.GetLocalizedValue("GUIDE_4");
        }

        helpOverlay.transform.Find("Guide").GetComponent<Text>().text = message;
        helpOverlay.SetActive(true);
        helpOverlay.transform.Find("Guide").gameObject.SetActive(true);
        helpOverlay.transform.Find("Message").gameObject.SetActive(false);
    }
    /// <summary>
    /// Does nothing while the loading spinner is visible, so a tap cannot dismiss the overlay
    /// during an upload.
    /// </summary>
    public void CloseHelp()
    {
        if (!helpOverlay.transform.Find("Message/Loading").gameObject.activeInHierarchy)
        {
            helpOverlay.SetActive(false);
            helpOverlay.transform.Find("Guide").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a message with the spinner active and leaves it up until something else replaces or
    /// closes it. StartUpload uses this for its progress updates.
    /// </summary>
    public void OpenOverlayMessage(string message, bool isError = false)
    {
        helpOverlay.SetActive(true);
        helpOverlay.transform.Find("Guide").gameObject.SetActive(false);
        helpOverlay.transform.Find("Message").gameObject.SetActive(true);
        helpOverlay.transform.Find("Message/Loading").gameObject.SetActive(true);
        Text msg = helpOverlay.transform.Find("Message").GetComponent<Text>();
        msg.text = message;
        if (isError)
            msg.color = Color.red;
        else
            msg.color = Color.white;
    }

    public void CloseOverlayMessage()
    {
        helpOverlay.SetActive(false);
        helpOverlay.transform.Find("Message").gameObject.SetActive(false);
    }

    /// <summary>
    /// Same display as OpenOverlayMessage, but a coroutine hides the spinner and closes after
    /// closeTime seconds, 2 by default.
    /// </summary>
    public void OpenOverlayMessageAutoClose(string message, bool isError = false, bool closeParent = false, float closeTime = 2)
    {
        helpOverlay.SetActive(true);
        helpOverlay.transform.Find("Guide").gameObject.SetActive(false);
        helpOverlay.transform.Find("Message").gameObject.SetActive(true);
        helpOverlay.transform.Find("Message/Loading").gameObject.SetActive(true);
        Text msg = helpOverlay.transform.Find("Message").GetComponent<Text>();
        msg.text = message;
        if (isError)
            msg.color = Color.red;
        else
            msg.color = Color.white;
        StartCoroutine(IEMessageCloseDelay(closeTime, closeParent));
    }
    /// <summary>
    /// The spinner is hidden before the first yield, which runs right away inside StartCoroutine,
    /// so auto-closing messages never show it. After the wait, closeParent closes the whole popup
    /// and otherwise only the message overlay.
    /// </summary>
    public IEnumerator IEMessageCloseDelay(float time, bool closeParent = false)
    {
        helpOverlay.transform.Find("Message/Loading").gameObject.SetActive(false);
        yield return new WaitForSeconds(time);
        if (closeParent)
            Close();
        else
            CloseOverlayMessage();
    }
    /// <summary>
    /// The flag is keyed by whatever string is passed in; callers here pass the song path.
    /// </summary>
    public static bool IsPublished(string songId)
    {
        return PlayerPrefs.GetInt("Upload_" + songId) == 1;
    }

    public static void SetPublished(string songId)
    {
        PlayerPrefs.SetInt("Upload_" + songId, 1);
    }

    private void OnDestroy()
    {
        CoreUser.instance.onLogged -= loggedHandler;
    }

    /// <summary>
    /// Rebuilds the song list, if one exists, so renames and deletions show up after the popup
    /// closes.
    /// </summary>
    public void Close()
    {
        base.Close();
        if (SongList.instance != null)
            SongList.instance.BuidList();
    }
}
