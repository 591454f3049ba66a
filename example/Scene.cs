// The scene and the prefabs in code: what Unity would load for these scripts. The objects, their
// fields and the named children that the scripts find; no game logic.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build must run before Open, or before any command that names an object, since both read objects
/// and root.
/// </summary>
public static class Scene
{
    /// <summary>The objects that commands name.</summary>
    public static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Set by Build. Add&lt;T&gt;() with no parent puts its object here.
    /// </summary>
    static Transform root;

    public static void Build()
    {
        // The loop is reset and the names are cleared, so a second Build starts from an empty
        // registry.
        PlayerLoop.Reset();
        objects.Clear();
        var scene = new GameObject("Scene");
        // The root stays inactive while every object is added and wired, and it is switched on at
        // once near the end.
        scene.SetActive(false);
        root = scene.transform;

        Add<RemoteFilesData>();
        Add<RemoteCfg>();
        Add<LocalizationManager>();
        Add<AnalyticHelper>();
        var sound = Add<SoundManager>();
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.gameButton = new AudioClip { name = "GameButton" };
        sound.checkPoint = new AudioClip { name = "CheckPoint" };
        Add<AdsManager>();
        var configuration = Add<Configuration>();
        configuration.likeActiveColor = Color.red;
        configuration.likeInactiveColor = Color.white;
        Add<CoreData>();
        Add<CoreUser>();
        Add<FirebaseSDK>();
        Add<NotesManager>();
        Add<GameController>();
        Add<Spawner>();
        // touch sends this Collider to the object it names.
        Add<Ball>().gameObject.AddComponent<Collider>();
        Add<SuperpoweredSDK>();
        var topBar = Add<TopBar>();
        topBar.diamondText = Add<Text>(topBar.transform, "Diamond");
        var ui = Add<UIController>();
        ui.songName = Add<UIText>(ui.transform, "SongName");
        var gameOver = Add<GameCompletedUI>(ui.transform, "GameOver");
        gameOver.unlockBall = Child(gameOver.transform, "UnlockBall");
        // This chain can be reached as UIController/GameOver/UnlockBall/Container/Ball, because
        // Add<UIController>() registers UIController.
        Child(Child(gameOver.unlockBall.transform, "Container").transform, "Ball");
        ui.gameover = gameOver.gameObject;

        // The play field.
        var items = Add<GameItems>();
        items.starManager = Add<StarManager>(items.transform, "StarManager");
        // Add with a parent registers nothing, so StarManager is entered by hand to be named
        // directly despite sitting under GameItems.
        objects["StarManager"] = items.starManager.gameObject;
        items.starManager.stars = new GameObject[3];
        items.starManager.effects = new ParticleSystem[3];
        // Three stars, each with a particle effect that starts inactive.
        for (int i = 0; i < 3; i++)
        {
            items.starManager.stars[i] = Child(items.starManager.transform, "Star" + i);
            items.starManager.effects[i] = Add<ParticleSystem>(items.starManager.transform, "Effect" + i);
            items.starManager.effects[i].gameObject.SetActive(false);
        }
        var wave = Add<WaveEffect>();
        wave.waveImages = new Image[6];
        for (int i = 0; i < wave.waveImages.Length; i++)
            wave.waveImages[i] = Add<Image>(wave.transform, "Bar" + i);
        var lineBreak = Add<LineBreak>();
        lineBreak.text = lineBreak.gameObject.AddComponent<TextMesh>();
        lineBreak.gameObject.AddComponent<Renderer>();
        // Tile is a bare object with no script, so it and its FrontObject child are registered by
        // hand.
        objects["Tile"] = Child(root, "Tile");
        objects["FrontObject"] = Add<FrontObject>(objects["Tile"].transform, "FrontObject").gameObject;
        var pause = Add<PauseUI>();
        // The pause panel starts hidden. open PauseUI shows it and sets Time.timeScale to 0.
        pause.gameObject.SetActive(false);
        pause.countDownText = Add<Text>(pause.transform, "CountDown");
        pause.pauseText = Add<Text>(pause.transform, "PauseText").gameObject;
        pause.pauseTitle = Child(pause.transform, "PauseTitle");
        pause.overlay = Add<Image>(pause.transform, "Overlay");
        var songList = Add<SongList>();
        songList.container = (RectTransform)Child(songList.transform, "Container").transform;
        // The row is built once under the container and serves as the list's template.
        songList.songItem = Row(songList.container);

        scene.SetActive(true);
        // This line comes after the scene is switched on, since it reads CoreData.instance and
        // GameController.controller, which their Awake sets.
        GameController.controller.song = CoreData.instance.GetCurrentSong();
    }

    /// <summary>
    /// Builds popup NAME and activates it; ARG is PublishSong's song path or UnlockPushSong's song id.
    /// Any other object of the scene is activated (the pause panel also pauses the game).
    /// </summary>
    public static GameObject Open(string name, string arg = null)
    {
        GameObject existing;
        // Objects without a PopupUI component are only reactivated, as with open Tile. A popup is
        // rebuilt on every open, and its entry is replaced. A destroyed entry is rebuilt too, but
        // only if its name is one of the popup cases below.
        if (objects.TryGetValue(name, out existing) && existing != null && existing.GetComponent<PopupUI>() == null)
        {
            if (existing.GetComponent<PauseUI>() != null)
                Time.timeScale = 0;
            existing.SetActive(true);
            return existing;
        }
        var popup = new GameObject(name);
        // The popup stays inactive while its children and fields are set, and is activated only at
        // the end.
        popup.SetActive(false);
        Transform t = popup.transform;
        switch (name)
        {
            case "PublishSong":
                var publish = popup.AddComponent<PublishSong>();
                publish.title = Add<Text>(t, "Title").gameObject;
                publish.facebookButton = Child(t, "FacebookButton");
                publish.toggle = Add<Toggle>(t, "Toggle");
                publish.inputFieldName = Add<InputField>(t, "Name");
                publish.inputFieldNotes = Add<InputField>(t, "Notes");
                publish.helpOverlay = Child(t, "HelpOverlay");
                Add<Text>(publish.helpOverlay.transform, "Guide").gameObject.SetActive(false);
                var message = Add<Text>(publish.helpOverlay.transform, "Message");
                Child(message.transform, "Loading");
                message.gameObject.SetActive(false);
                publish.helpOverlay.SetActive(false);
                // arg must be a key of localSongList. A missing or unknown path throws before
                // registration, so objects keeps its previous entry and Command prints the error.
                publish.SetSong(RemoteFilesData.instance.localSongList[arg]);
                break;
            case "SocialSong":
                var social = popup.AddComponent<SocialSong>();
                social.tabBtns = new Image[3];
                for (int i = 0; i < 3; i++)
                {
                    social.tabBtns[i] = Add<Image>(t, "Tab" + i);
                    // Only the first tab starts with the active sprite.
                    social.tabBtns[i].sprite = new Sprite { name = i == 0 ? "TabActive" : "TabInactive" };
                }
                social.searchBox = Add<InputField>(t, "SearchBox");
                social.loadingIcon = Child(t, "Loading");
                social.loadingIcon.SetActive(false);
                social.loginButton = Child(t, "LoginButton");
                social.message = Add<Text>(t, "Message");
                social.container = (RectTransform)Child(t, "Container").transform;
                social.songItem = Row(social.container);
                // The like and share buttons, each with a count text, are added to the row
                // template.
                var buttons = social.songItem.AddComponent<SocialButtons>();
                buttons.likeBg = Add<Image>(social.songItem.transform, "Like");
                buttons.likeCountText = Add<Text>(buttons.likeBg.transform, "Count");
                buttons.shareBg = Add<Image>(social.songItem.transform, "Share");
                buttons.shareCountText = Add<Text>(buttons.shareBg.transform, "Count");
                break;
            case "ChangeNotice":
                popup.AddComponent<ChangeNotice>();
                Add<Text>(Child(t, "Window").transform, "SongList");
                break;
            case "GameSettings":
                var settings = popup.AddComponent<GameSettings>();
                settings.slider = Add<Slider>(t, "Slider");
                settings.slideValueText = Add<Text>(t, "SliderValue");
                settings.bpm = Add<InputField>(t, "Bpm");
                settings.bpm.gameObject.SetActive(false);
                break;
            case "X2Diamond":
                popup.AddComponent<X2Diamond>().diamondText = Add<Text>(t, "Diamond");
                break;
            case "UnlockPushSong":
                popup.AddComponent<UnlockPushSong>().title = Add<Text>(t, "Title");
                // songid is static, so it is set on the class and shared by every UnlockPushSong.
                UnlockPushSong.songid = arg;
                break;
            case "UnlockChallenge":
                popup.AddComponent<UnlockChallenge>().desc = Add<Text>(t, "Description");
                break;
            case "PermissionNeeded":
                popup.AddComponent<PermissionNeeded>();
                break;
            default:
                throw new ArgumentException("no popup or object named " + name);
        }
        // The entry is registered, replacing any older one, before the popup is activated.
        objects[name] = popup;
        popup.SetActive(true);
        return popup;
    }

    /// <summary>A row prefab of a song list: a SongItem with its name text, under the list's container.</summary>
    static GameObject Row(Transform container)
    {
        var row = Add<SongItem>(container, "SongItem");
        row.songName = Add<Text>(row.transform, "Name");
        return row.gameObject;
    }

    /// <summary>
    /// The object is named and registered by its type name, so a second Add of the same type would
    /// replace the entry.
    /// </summary>
    static T Add<T>() where T : MonoBehaviour, new()
    {
        T manager = Add<T>(root, typeof(T).Name);
        objects[typeof(T).Name] = manager.gameObject;
        return manager;
    }

    static T Add<T>(Transform parent, string name) where T : Component, new()
    {
        return Child(parent, name).AddComponent<T>();
    }

    static GameObject Child(Transform parent, string name)
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale as they are, relative
        // to the new parent.
        child.transform.SetParent(parent, false);
        return child;
    }
}
