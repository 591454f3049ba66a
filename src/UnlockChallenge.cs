/*
 * Shows a popup announcing a new challenge, with the remote unlock value put into the localized
 * description, resets world gravity and logs a start event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockChallenge : PopupUI
{
    public Text desc;
    public static UnlockChallenge instance;

    private void Awake()
    {
        instance = this;
        Physics.gravity = new Vector3(0, -9.8f, 0);
    }
    void Start()
    {
        desc.text = LocalizationManager.instance.GetLocalizedValue("NEW_CHALLENGE_DESC").Replace("{0}", RemoteCfg.GetInt(RemoteCfg.Key.Unlock_NewChallenge).ToString());
        AnalyticHelper.FireEvent(FIRE_EVENT.Challenge_Start);
    }
}
