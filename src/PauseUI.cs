/*
 * Drives a pause overlay: enabling it fades the overlay in and shows the pause text, and the
 * player leaves either at once through Resume or after a countdown started by CountDown. Both exit
 * paths deactivate this object, set Time.timeScale to 1 and restart playback from
 * GameController.controller.pauseTime at full volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseUI : MonoBehaviour
{
    public Text countDownText;
    public GameObject pauseText;
    public GameObject pauseTitle;
    public Image overlay;

    private void OnEnable()
    {
        countDownText.gameObject.SetActive(false);
        pauseText.SetActive(true);
        overlay.canvasRenderer.SetAlpha(0f);
        overlay.CrossFadeAlpha(1f, 0.5f, true);
    }

    public void CountDown()
    {
        // The pause text being visible marks that no countdown is running, so repeated taps cannot
        // start a second coroutine.
        if (pauseText.activeSelf)
        {
            countDownText.gameObject.SetActive(true);
            pauseText.SetActive(false);
            StartCoroutine(CountDown(2));
        }
    }

    public void Resume()
    {
        gameObject.SetActive(false);
        Time.timeScale = 1;
        SuperpoweredSDK.instance.SetPosition(GameController.controller.pauseTime, false);
        SuperpoweredSDK.instance.SetVolume(1);
        SuperpoweredSDK.instance.SmoothPlay(0.5f);
    }

    /// <summary>
    /// Starting from 2, the text reads "2", then "1", then "0", one real second apart, before play
    /// resumes with a one-second smooth start.
    /// </summary>
    IEnumerator CountDown(float time)
    {
        do
        {
            countDownText.text = time.ToString();
            time = time - 1;
            // Realtime waits advance regardless of Time.timeScale.
            yield return new WaitForSecondsRealtime(1);
            if (Mathf.Approximately(time, 0))
            {
                countDownText.text = "0";
                yield return null;
                pauseText.SetActive(true);
                gameObject.SetActive(false);
                Time.timeScale = 1;
                SuperpoweredSDK.instance.SetPosition(GameController.controller.pauseTime, false);
                SuperpoweredSDK.instance.SetVolume(1);
                SuperpoweredSDK.instance.SmoothPlay(1f);
                overlay.CrossFadeAlpha(0f, 0.5f, true);
            }
        }
        while (time >= 0);
    }
}
