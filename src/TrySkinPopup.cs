/*
 * Runs the try-a-skin popup: it plays a spin animation, then either shows a rewarded video or
 * starts a game at once with the offered skin. ShowScreen activates the object, which subscribes
 * to the rewarded-video event, and takes the free path when no video is loaded. The callback acts
 * only on results tagged TrySkin: a reward starts the game, and any other result just closes the
 * popup. Starting a game also deactivates the popup, which unsubscribes it again.
 */
using DalraVo.TransportLayer;
using System.Collections;
using UnityEngine;

public class TrySkinPopup : MonoBehaviour
{
    public bool TryButtonClicked
    {
        get => PlayerPrefs.GetInt("TryButtonClicked", 0) == 1;
        set => PlayerPrefs.SetInt("TryButtonClicked", value ? 1 : 0);
    }

    public Animator SpinAnim;

    private SkinSprites skinData;
    private bool isFree;
    private bool isSpin;
    private float currentDist = 0;
    private float MaxD, MinD;
    private int randWatchPoint = 0;
    private float Dist;
    private WaitForSeconds waitForFreeAnim = new WaitForSeconds(5f);
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    #region UNITY_FUNCTIONS
    private void OnEnable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdManager_OnTryAdWatched;
    }
    private void OnDisable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdManager_OnTryAdWatched;
        isSpin = false;
    }
    #endregion

    #region PRIVATE_FUNCTIONS
    public void ShowScreen(SkinSprites skin)
    {
        // This must come first, because StartCoroutine needs an active object and enabling the
        // object is what subscribes the callback.
        gameObject.SetActive(true);
        skinData = skin;
        Spin(!AdUtilities.HasRewardedVideo());
    }
    void Spin(bool free = false)
    {
        isFree = free;
        if (isFree)
        {
            StartCoroutine(StartFree());
        }
        else
        {
            StartCoroutine(StartAd());
        }
    }
    IEnumerator StartAd()
    {
        // The int range is 0 to 6, so one of SpinAd0 to SpinAd6 plays.
        int spinAnimIndex = UnityEngine.Random.Range(0, 7);
        SpinAnim.Play($"SpinAd{spinAnimIndex}", 0, 0f);
        yield return wfef;
        // After one frame the state info refers to the new clip, and the extra second adds to the
        // wait.
        yield return new WaitForSeconds(SpinAnim.GetCurrentAnimatorStateInfo(0).length + 1f);
        // Availability is checked again because the video may have gone during the spin; if it
        // has, the game starts without an ad.
        if (AdUtilities.HasRewardedVideo())
        {
            TransportLayer.AdManager.ShowRewardedVideo(AdUtilities.RewardedAdUnitId, AdUtilities.RewardedAd.TrySkin.ToString());
        }
        else
        {
            StartGameWithSkin();
        }
    }
    IEnumerator StartFree()
    {
        SpinAnim.Play("SpinFree", 0, 0f);

        // The free path waits a fixed 5 seconds rather than the clip length.
        yield return waitForFreeAnim;
        StartGameWithSkin();
    }

    void StartGameWithSkin()
    {
        gameObject.SetActive(false);
        if (!GameManager.Instance.isEventPlayActive)
        {
            GameManager.Instance.StartGame(GameMode.ClosingBorder, false, skinData, MapType.Classic);
        }
        else
        {
            StartWithEvent(ClownEvents.Instance.CurrentEvent);
        }
    }
    public void StartWithEvent(SpecialEvent _event, bool isStronger = false)
    {
        // Only these three event names raise a play counter, but any other name still starts the
        // game.
        switch (_event.EventName)
        {
            case "EasterEvent":
                ScoreManager.PlayEasterXTimes++;
                break;
            case "HalloweenEvent":
                ScoreManager.PlayHalloweenXTimes++;
                break;
            case "WinterEvent":
                ScoreManager.PlayWinterXTimes++;
                break;
        }
        GameManager.Instance.EventPlay = true;
        // The map type comes from the current event's name, not from _event.
        GameManager.Instance.StartGame(GameMode.ClosingBorder, isStronger, skinData, MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName));
    }
    #endregion

    #region CALLBACKS
    private void AdManager_OnTryAdWatched(string adUnitId, string from, AdResult result)
    {
        // The tag must equal the "TrySkin" string passed to ShowRewardedVideo, so results from
        // other rewarded ads are ignored.
        if (from.Equals(AdUtilities.RewardedAd.TrySkin.ToString()))
        {
            if (result == AdResult.REWARD)
            {
                AnalyticUtility.SendEvent("AD_Try");
                AnalyticUtility.LogUI_PopupEvent("AD_Try", string.Empty);
                StartGameWithSkin();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
