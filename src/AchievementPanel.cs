using System.Collections.Generic;
using DalraVo.Achievement;
using UnityEngine;

/// <summary>
/// Lists the achievement tiers the system offers for the UI, one row each, and collects their
/// rewards.
/// </summary>
public class AchievementPanel : MonoBehaviour
{
    public AchievementRow rowPrefab;
    public Transform rowContainer;

    private readonly List<AchievementRow> rows = new List<AchievementRow>();
    private readonly List<AchievementData> shownData = new List<AchievementData>();

    /// <summary>
    /// The UI shows at most one tier per type, so one row per type is made up front.
    /// </summary>
    public void Initialize()
    {
        for (int i = 0; i < AchievementSystem.Instance.AchievementTypeCount; i++)
        {
            GetRow(i).gameObject.SetActive(false);
        }
    }

    public void ShowPanel()
    {
        AchievementData[] achievements = AchievementSystem.Instance.GetAchievementDataForUI();
        for (int i = 0; i < achievements.Length; i++)
        {
            AchievementRow row = GetRow(i);
            shownData[i] = achievements[i];
            row.gameObject.SetActive(true);
            row.SetData(achievements[i]);
        }
        for (int i = achievements.Length; i < rows.Count; i++)
        {
            rows[i].gameObject.SetActive(false);
        }
    }

    private AchievementRow GetRow(int index)
    {
        while (rows.Count <= index)
        {
            // Each row keeps one listener for its slot; ShowPanel only changes the data behind it.
            int slot = rows.Count;
            AchievementRow row = Instantiate(rowPrefab, Vector3.zero, Quaternion.identity, rowContainer);
            row.collectButton.onClick.AddListener(() => Collect(slot));
            rows.Add(row);
            shownData.Add(null);
        }
        return rows[index];
    }

    private void Collect(int slot)
    {
        AchievementData data = shownData[slot];
        if (AchievementSystem.Instance.CollectAchievement(data.Type, data.Id))
        {
            UIScreenController.Instance.achievementScreen.PlayCollectedStarAnim(rows[slot].transform.position, data.Reward);
            ShowPanel();
        }
    }
}
