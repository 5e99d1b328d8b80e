/*
 * Every member reads this skin's SkinSettings from the store by skinIndex on each use. Initialize
 * draws the lock, the condition text and the selection frame. A tap on an opened skin raises
 * OnSkinItemSelected; a tap on a locked WatchAd skin shows a rewarded ad. When the reward comes
 * back to the item that asked for it, HandleRewardedAd raises that skin's own watched count and
 * passes it to SkinCollection.
 */
using DalraVo.TransportLayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the skin list: shows the lock and its condition, selects an opened skin on tap, and
/// offers a rewarded ad for a locked WatchAd skin.
/// </summary>
public class SkinItem : MonoBehaviour
{
    public enum SkinSeason
    {
        Classic,
        WinterEvent
    }

    public int skinIndex;
    public SkinType skinType;
    public SkinSeason skinSeason;

    public Button button;
    public GameObject lockPanel;
    public TextMeshProUGUI conditionLabel;
    public GameObject selectedFrame;

    public static event System.Action<int> OnSkinItemSelected;

    // The item whose tap started the rewarded ad now showing, so only that skin counts the reward.
    private static SkinItem adRequester;

    /// <summary>
    /// skinIndex must be a valid index into skins, or every member that uses Settings throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private SkinSettings Settings => SkinStoreManager.Instance.SkinStore.skins[skinIndex];

    public bool Opened => Settings.Opened;

    private int WatchedAdCount
    {
        // Keyed per skin, so each WatchAd skin counts its views apart, e.g. an openedTag of "A"
        // gives the key "A_WatchedAd".
        get => PlayerPrefs.GetInt(Settings.openedTag + "_WatchedAd", 0);
        set => PlayerPrefs.SetInt(Settings.openedTag + "_WatchedAd", value);
    }

    private void Awake()
    {
        button.onClick.AddListener(OnTap);
    }

    public void Initialize()
    {
        lockPanel.SetActive(!Opened);
        string label;
        if (skinType == SkinType.Condition && SkinCollection.Instance.conditionLabelTexts.TryGetValue(Settings.skinCondition, out label))
        {
            // The label is a format string whose {0} gets limit, e.g. "Kill {0}" with a limit of 5
            // shows "Kill 5".
            conditionLabel.text = string.Format(label, Settings.limit);
        }
        selectedFrame.SetActive(SkinStoreManager.Instance.SelectedSkinIndex == skinIndex);
    }

    public void OpenItem()
    {
        Settings.SetOpenStatus(true);
        lockPanel.SetActive(!Opened);
        SkinCollection.Instance.IndexList.Add(skinIndex);
    }

    public void SelectItem()
    {
        selectedFrame.SetActive(true);
    }

    public void DeselectItem()
    {
        selectedFrame.SetActive(false);
    }

    private void OnTap()
    {
        if (Opened)
        {
            if (OnSkinItemSelected != null)
                OnSkinItemSelected(skinIndex);
        }
        else if (Settings.skinCondition == SkinCondition.WatchAd)
        {
            adRequester = this;
            // Removing before adding keeps one subscription per item, so repeated taps do not run
            // the handler twice.
            TransportLayer.AdManager.OnRewardedVideoShowEvent -= HandleRewardedAd;
            TransportLayer.AdManager.OnRewardedVideoShowEvent += HandleRewardedAd;
            TransportLayer.AdManager.ShowRewardedVideo(AdUtilities.RewardedAdUnitId, AdUtilities.RewardedAd.RewardedSkin.ToString());
        }
    }

    private void HandleRewardedAd(string unitId, string from, AdResult result)
    {
        // Results from other rewarded placements leave the subscription in place.
        if (!from.Equals(AdUtilities.RewardedAd.RewardedSkin.ToString()))
            return;

        // Every subscribed item unsubscribes here, but only the latest requester goes on; items
        // replaced by a later tap stop here.
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= HandleRewardedAd;
        if (adRequester != this)
            return;

        adRequester = null;
        // Any result other than REWARD counts nothing, though the requester has already been
        // cleared.
        if (result == AdResult.REWARD)
        {
            WatchedAdCount++;
            SkinCollection.Instance.Check4RewardedSkin(SkinCondition.WatchAd, WatchedAdCount);
        }
    }
}
