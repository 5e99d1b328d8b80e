using DalraVo.Achievement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the achievement panel; the collect button is live only while the reward can be
/// collected.
/// </summary>
public class AchievementRow : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI rewardText;
    public Image icon;
    public Button collectButton;

    public void SetData(AchievementData data)
    {
        titleText.text = data.DisplayName;
        descriptionText.text = data.Description;
        rewardText.text = data.Reward.ToString();
        icon.sprite = data.Visual;
        collectButton.interactable = data.CanCollectReward();
    }
}
