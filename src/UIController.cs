using UnityEngine;

public class UIController : MonoBehaviour
{
    public static UIController ui;
    public GameObject gameover;
    public UIText songName;

    void Awake()
    {
        // Set when the object wakes, so it is null until the scene is active.
        ui = this;
    }
}
