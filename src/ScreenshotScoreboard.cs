/*
 * Fills a scoreboard view for a shareable screenshot. It shows one cup for ranks 1 to 3 and writes
 * the rank, kill count and survival time as text. Instance points at whichever object ran Awake
 * last.
 */
using UnityEngine;
using TMPro;

public class ScreenshotScoreboard : MonoBehaviour
{
    private static ScreenshotScoreboard _instance;
    public GameObject VictoryCup;
    public GameObject SilverCup;
    public GameObject BronzeCup;
    public TextMeshProUGUI LastRank;
    public TextMeshProUGUI LastKill;
    public TextMeshProUGUI SurvivalTime;
    public static ScreenshotScoreboard Instance => _instance;


    private void Awake()
    {
        _instance = this;
    }
    public void SetScreenshot(int rank,int kill,int surviveTime)
    {
        // Every case sets all three cups, so nothing from an earlier call stays visible. Any rank
        // other than 1, 2 or 3, including 0 or a negative number, hides all three cups.
        switch (rank)
        {
            case 1:
                VictoryCup.SetActive(true);
                SilverCup.SetActive(false);
                BronzeCup.SetActive(false);
                break;
            case 2:
                VictoryCup.SetActive(false);
                SilverCup.SetActive(true);
                BronzeCup.SetActive(false);
                break;
            case 3:
                VictoryCup.SetActive(false);
                SilverCup.SetActive(false);
                BronzeCup.SetActive(true);
                break;
            default:
                VictoryCup.SetActive(false);
                SilverCup.SetActive(false);
                BronzeCup.SetActive(false);
                break;
        }
        // Rank 4 shows as "#4", while kill and time are written as plain integers with no unit.
        LastRank.text = $"#{rank}";
        LastKill.text = kill.ToString();
        SurvivalTime.text = surviveTime.ToString();
    }
}
