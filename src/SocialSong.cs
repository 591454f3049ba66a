/*
 * Lists online songs in three tabs, backed by a pooled song list: the top 20, the logged-in user's
 * liked songs, and a text search. Changing tabs swaps the tab sprites and rebuilds the list. Each
 * Firebase query calls back into ProcessData, which lays out the items, resizes the container and
 * refreshes the pool for the current scroll position. A login event hides the login button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SocialSong : SongList
{
    public static SocialSong instance = null;
    /// <summary>
    /// Static, so the chosen tab is kept when the screen is opened again.
    /// </summary>
    public static int tabId = 0;
    public Image[] tabBtns;
    public InputField searchBox;
    public GameObject loadingIcon;
    public GameObject loginButton;
    public Text message;
    CoreUser.LoggedHandler loggedHandler;

    /// <summary>
    /// Creates a pool of 10 items from the hidden template before Start measures the template's
    /// position.
    /// </summary>
    private void Awake()
    {
        windowSize = 10;
        songItem.SetActive(false);
        instance = this;
        ObjectPool.CreatePool(songItem, windowSize);
        SongItem.currentPlayId = CoreData.instance.GetCurrentSong().path;
        loggedHandler = new CoreUser.LoggedHandler(UserLogged);
        CoreUser.instance.onLogged += loggedHandler;
    }

    void UserLogged()
    {
        loginButton.SetActive(false);
    }

    public void FacebookLogin_Click()
    {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }


    void Start()
    {

        startY = songItem.GetComponent<RectTransform>().anchoredPosition.y;
        ActiveTab(-1, tabId);
    }

    /// <summary>
    /// Ignored while a query is loading, or when the tab is already active. The sprites of the old
    /// and new buttons are swapped, so the active look moves to the new tab. At startup, oldId -1
    /// is treated as 0, so with tabId 0 the swap is with itself and changes nothing.
    /// </summary>
    void ActiveTab(int oldId, int newId)
    {
        if (oldId != newId && !loadingIcon.activeSelf)
        {
            if (oldId == -1)
                oldId = 0;
            Sprite temp = tabBtns[newId].sprite;
            tabBtns[newId].sprite = tabBtns[oldId].sprite;
            tabBtns[oldId].sprite = temp;
            tabId = newId;
            BuidList();
        }
    }
    public void Tab_Click(int id)
    {
        ActiveTab(tabId, id);
    }

    public void BuidList()
    {
        ResetList();
        message.gameObject.SetActive(false);
        switch (tabId)
        {
            case 0:
                searchBox.gameObject.SetActive(false);
                loadingIcon.SetActive(true);
                loginButton.SetActive(false);
                FirebaseItemListing.GetTop20((List<FirebaseItem> result) =>
                {
                    ProcessData(result);
                });
                break;
            case 1:
                searchBox.gameObject.SetActive(false);
                // Guests see only the login button; a user with no liked songs gets an empty list
                // and no query.
                if (CoreUser.instance.user == null)
                {
                    loginButton.SetActive(true);
                }
                else
                {
                    loginButton.SetActive(false);
                    if (CoreUser.instance.user.likedList.Count > 0)
                    {
                        loadingIcon.SetActive(true);
                        FirebaseItemListing.SearchByKeys(CoreUser.instance.user.likedList, (List<FirebaseItem> result) =>
                        {
                            ProcessData(result);
                        });
                    }
                }
                break;
            case 2:
                loginButton.SetActive(false);
                searchBox.gameObject.SetActive(true);
                // Moves the list down 80 units to make room for the search box; Search adds the
                // same offset after its own reset.
                positionY += 80;
                if (!string.IsNullOrEmpty(searchBox.text))
                    Search();
                break;
        }
    }

    public void Search()
    {
        // A new search replaces the old results and message.
        ResetList();
        positionY += 80;
        message.gameObject.SetActive(false);
        loadingIcon.SetActive(true);
        string text = searchBox.text;
        FirebaseItemListing.SearchByText(text, (List<FirebaseItem> result) =>
          {
              ProcessData(result);
              if (result.Count == 0)
              {
                  message.gameObject.SetActive(true);
                  message.text = "No result";
              }
          });
    }

    /// <summary>
    /// Stacks the items one itemHeight apart from positionY, then makes the container 100 units
    /// taller than the last item's position.
    /// </summary>
    public void ProcessData(List<FirebaseItem> firebaseItems)
    {
        loadingIcon.SetActive(false);
        foreach (FirebaseItem fbItem in firebaseItems)
        {
            SONGTYPE songType = CoreData.GetSongType(fbItem.path, fbItem.type);
            AddSongItemRaw(songType, fbItem, positionY);
            positionY += SongList.itemHeight;
        }
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 100);

        ScrollChange();
    }

    /// <summary>
    /// Converts the scroll offset into a first item index, two rows above the visible top. For
    /// example, 500 with an itemHeight of 100 gives 5 − 2 = 3.
    /// </summary>
    public void ScrollChange()
    {
        int indexChild = (int)(container.anchoredPosition.y / SongList.itemHeight) - 2;
        ProcessPool(indexChild);
    }

    private void OnDestroy()
    {
        CoreUser.instance.onLogged -= loggedHandler;
    }
}
