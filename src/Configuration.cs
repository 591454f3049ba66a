using UnityEngine;

public class Configuration : MonoBehaviour
{
    public static Configuration instance;

    /// <summary>
    /// Set in the content tool, the build that edits songs.
    /// </summary>
    public bool isContentTool;
    public Color likeActiveColor;
    public Color likeInactiveColor;

    void Awake()
    {
        instance = this;
    }

    public static bool isAdmin()
    {
        return instance.isContentTool;
    }
}
