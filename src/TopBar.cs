using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
    public static TopBar instance;
    public Text diamondText;

    void Awake()
    {
        instance = this;
        diamondText.text = PlayerPrefs.GetInt("diamond").ToString();
    }

    /// <summary>
    /// Adds the amount to the saved diamond total and shows the total.
    /// </summary>
    public void UpdateDiamond(int amount, Income_Type type)
    {
        int total = PlayerPrefs.GetInt("diamond") + amount;
        PlayerPrefs.SetInt("diamond", total);
        diamondText.text = total.ToString();
        AnalyticHelper.FireString("Income_" + type + "_" + amount);
    }
}
