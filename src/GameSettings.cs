/*
 * Popup for touch sensitivity, plus a per-song tempo field shown only to admins. Awake registers
 * the static instance, loads the saved sensitivity into the slider and hides the ball on the
 * game-completed screen. Close saves the slider value and shows that ball and the song name again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettings : PopupUI
{
    public static GameSettings instance;

    public Slider slider;
    public Text slideValueText;
    public InputField bpm;
    private void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.GAME_SETTINGS, true);
        if (UIController.ui != null)
        {
            GameObject ballui = UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;
            ballui.SetActive(false);
        }
        // Starts from the saved sensitivity, or 0 if none has been saved yet.
        slider.value = GetTouchSensitive_User();

        if (Configuration.isAdmin())
        {
            bpm.gameObject.SetActive(true);
            // The tempo key is the song path plus "bpm". It falls back to the spawner's current
            // tempo.
            bpm.text = PlayerPrefs.GetFloat(GameController.controller.song.path + "bpm", Spawner.s.bpm).ToString();


        }

    }

    public void bpm_change()
    {
        // Unparsable text keeps the current tempo.
        float value;
        if (!float.TryParse(bpm.text, out value))
            return;
        // The spawner tempo is set, the game is re-prepared, then the value is saved under the
        // per-song key Awake reads.
        Spawner.s.bpm = value;
        GameController.controller.GamePrepare();
        PlayerPrefs.SetFloat(GameController.controller.song.path + "bpm", Spawner.s.bpm);



    }
    public static float GetTouchSensitive_User()
    {
        return PlayerPrefs.GetFloat("Touch_Sensitive", 0f);
    }
    public void Close()
    {
        // Sensitivity is saved only here, not on each slider move.
        PlayerPrefs.SetFloat("Touch_Sensitive", slider.value);

        base.Close();
        if (UIController.ui != null)
        {
            UIController.ui.songName.gameObject.SetActive(true);
            GameObject ballui = UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;
            ballui.SetActive(true);
        }
    }
    public void Slider_Change()
    {
        // Shows the value times 100, rounded; 0.374 displays as 37.
        slideValueText.text = Mathf.Round(slider.value * 100).ToString();
    }
}
