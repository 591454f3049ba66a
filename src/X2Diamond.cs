/*
 * Shows the diamonds earned in a game counting up, and offers a reward ad to double them. When the
 * popup closes, it shows the ball inside the game-over screen's unlock display again, shortly
 * before the close animation time ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class X2Diamond : PopupUI
{
    public static X2Diamond instance;
    GameObject ball;
    public Text diamondText;

    float diamondUpdate;

    void Start()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.X2Diamond);

        instance = this;
        ball = UIController.ui.gameover.GetComponent<GameCompletedUI>().unlockBall.transform.Find("Container/Ball").gameObject;
        diamondText.text = "+" + GameController.controller.diamond;
        ball.SetActive(false);
    }

    private void Update()
    {
        if (diamondUpdate < GameController.controller.diamond)
        {
            // Adds diamond × deltaTime each frame, so the count reaches the total in about one
            // second. For example, 50 diamonds at 60 fps add about 0.83 per frame.
            diamondUpdate += Time.deltaTime * GameController.controller.diamond;
            diamondText.text = "+" + Mathf.Round(diamondUpdate);
        }
        else
        {
            diamondText.text = "+" + GameController.controller.diamond;
        }

    }
    public void X2Diamond_Click()
    {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.X2DIAMOND);
    }

    public void X2DiamondFinish()
    {
        // TopBar gets the pre-doubled amount before the diamond total is doubled.
        TopBar.instance.UpdateDiamond(GameController.controller.diamond, Income_Type.VIDEO_X2);
        GameController.controller.diamond *= 2;
        Close();
    }
    public void Close()
    {
        StartCoroutine(ShowBall());
        base.Close();
    }
    IEnumerator ShowBall()
    {
        // Waits 0.1 seconds less than animateTime before showing the ball again.
        yield return new WaitForSeconds(animateTime - 0.1f);
        ball.SetActive(true);
    }
}
