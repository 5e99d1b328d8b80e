/*
 * Shows the player's rank badge, the badge set being worked through and the stars still needed,
 * reading RankingManager and CurrencyManager. ShowPanel fills everything in, and star-currency
 * changes while enabled refresh only the next-rank text and button. The button, wired once by
 * Initialize, raises the rank, redraws the set and title, and plays a two-step badge animation.
 * isAnimationPlaying blocks another upgrade until that animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalraVo.Currency;
using DalraVo.Ranking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RankingPanel : MonoBehaviour
{
    public TextMeshProUGUI RankTitle;

    public TextMeshProUGUI NextRankInfo;

    public Button NextRankButton;

    public Image RankImage;

    public TextMeshProUGUI BadgeSetTitle;

    public Image[] ClosedBadges;

    public Animator RankBadgeAnim;

    public Animator RankLightAnim;

    /// <summary>
    /// Set for the length of BadgeAnimation and reset in OnDisable, because coroutines stop when
    /// the object deactivates.
    /// </summary>
    private bool isAnimationPlaying;

    /// <summary>
    /// One instance is cached and reused for every end-of-frame wait.
    /// </summary>
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    /// <summary>
    /// Each call adds another listener, so calling Initialize twice would make one click upgrade
    /// twice.
    /// </summary>
    public void Initialize()
    {
        NextRankButton.onClick.AddListener(UpgradeRank);
    }

    private void OnEnable()
    {
        CurrencyManager.OnStarCurrencyChanged += Handle_StarCountChanges;
    }

    private void OnDisable()
    {
        CurrencyManager.OnStarCurrencyChanged -= Handle_StarCountChanges;
        // Resets the badge scale and light alpha, so reopening the panel does not show a
        // half-played animation state.
        RankImage.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        RankLightAnim.GetComponent<CanvasGroup>().alpha = 0;

        isAnimationPlaying = false;
    }

    public void ShowPanel()
    {
        // Reset to white first, because the unranked branch below tints the badge black.
        RankImage.color = new Color(1, 1, 1, 1);
        NextBadgeInfo();
        DistributeRankPieces();

        RankTitle.text = RankingManager.CurrentRank.subRankName;

        if (RankingManager.CurrentRank.rankBadge != null)
        {
            RankImage.sprite = RankingManager.CurrentRank.rankBadge;
        }
        else
        {
            // With no badge for the current rank, the panel shows "Unranked" and the next rank's
            // badge as a black silhouette.
            RankImage.color = new Color(0, 0, 0, 1);
            RankTitle.text = "Unranked";
            RankImage.sprite = RankingManager.Instance.GetNextRank().rankBadge;
        }
    }


    void DistributeRankPieces()
    {
        // Chooses which set to show. The current rank's set is used while the next rank shares its
        // RankName, or at the last rank, where RankID+1 equals RankCount. Otherwise the next
        // rank's set is used. For example, with a RankCount of 10 and a RankID of 9, the current
        // set is shown.
        if (RankingManager.CurrentRank.RankName == RankingManager.Instance.GetNextRank().RankName)
        {
            // Single throws unless exactly one Ranking entry has this name. The loop below indexes
            // subRanks by ClosedBadges.Length, so the set needs at least that many sub-ranks.
            SubRank[] subRanks = RankingManager.Instance.LevellingData.Ranking.Single(r => r.name == RankingManager.CurrentRank.RankName).subRanks;
            BadgeSetTitle.text = RankingManager.CurrentRank.RankName + " Set";
            for (int i = 0; i < ClosedBadges.Length; i++)
            {
                // Sub-ranks above the current RankID are drawn black as locked. With a RankID of
                // 4, ids up to 4 are white and 5 and above are black.
                if (subRanks[i].subRankId > RankingManager.RankID)
                {
                    ClosedBadges[i].color = Color.black;
                }
                else
                {
                    ClosedBadges[i].color = Color.white;
                }
                ClosedBadges[i].sprite = subRanks[i].rankBadge;
            }
        }
        else if (RankingManager.RankID + 1 == RankingManager.Instance.LevellingData.RankCount)
        {
            SubRank[] subRanks = RankingManager.Instance.LevellingData.Ranking.Single(r => r.name == RankingManager.CurrentRank.RankName).subRanks;
            BadgeSetTitle.text = RankingManager.CurrentRank.RankName + " Set";
            for (int i = 0; i < ClosedBadges.Length; i++)
            {
                if (subRanks[i].subRankId > RankingManager.RankID)
                {
                    ClosedBadges[i].color = Color.black;
                }
                else
                {
                    ClosedBadges[i].color = Color.white;
                }
                ClosedBadges[i].sprite = subRanks[i].rankBadge;
            }
        }
        else
        {
            // This branch reads the next rank's set but still compares against the current RankID,
            // so every badge in it above the current id appears locked.
            SubRank[] subRanks = RankingManager.Instance.LevellingData.Ranking.Single(r => r.name == RankingManager.Instance.GetNextRank().RankName).subRanks;
            BadgeSetTitle.text = RankingManager.Instance.GetNextRank().RankName + " Set";
            for (int i = 0; i < ClosedBadges.Length; i++)
            {
                if (subRanks[i].subRankId > RankingManager.RankID)
                {
                    ClosedBadges[i].color = Color.black;
                }
                else
                {
                    ClosedBadges[i].color = Color.white;
                }
                ClosedBadges[i].sprite = subRanks[i].rankBadge;
            }
        }
    }

    void Handle_StarCountChanges(int count)
    {
        NextBadgeInfo();
    }

    void UpgradeRank()
    {
        if (isAnimationPlaying == false)
        {
            // The rank is set first, so the redraw, title and info below read the new CurrentRank.
            // Analytics go out last with the new RankID.
            RankingManager.Instance.SetRank(RankingManager.Instance.Remaining4NextLevel(CurrencyManager.Instance.StarCurrency.TotalAmount));
            DistributeRankPieces();
            RankTitle.text = RankingManager.CurrentRank.subRankName;
            NextBadgeInfo();
            StartCoroutine(BadgeAnimation());
            RankingManager.Instance.SendAnalytic(RankingManager.RankID);
        }        
    }

    void NextBadgeInfo()
    {
        // The player is at the top rank when RankID equals RankCount minus 1.
        if ((RankingManager.Instance.LevellingData.RankCount - 1) == RankingManager.RankID)
        {
            NextRankInfo.text = "Next rank is coming soon";
        }
        else
        {
            // Rich-text color tags highlight the number and return the rest of the line to white.
            NextRankInfo.text = string.Format("You need <color=#FFD447FF>{0} <color=#FFFFFFFF>stars for next rank", 
                RankingManager.Instance.Remaining4NextLevel(CurrencyManager.Instance.StarCurrency.TotalAmount).ToString());            
        }

        // Exactly one of the info text and the upgrade button is shown, depending on whether the
        // current stars can open a badge.
        if (RankingManager.Instance.CanOpenABadge(CurrencyManager.Instance.StarCurrency.TotalAmount))
        {
            NextRankInfo.gameObject.SetActive(false);
            NextRankButton.gameObject.SetActive(true);
        }
        else
        {
            NextRankInfo.gameObject.SetActive(true);
            NextRankButton.gameObject.SetActive(false);
        }
    }

    IEnumerator BadgeAnimation()
    {
        isAnimationPlaying = true;
        RankBadgeAnim.Play("FadeOutBadge", -1, 0);
        // Waiting one frame lets the animator enter the new state, so the length read next belongs
        // to the clip just started.
        yield return wfef;
        yield return new WaitForSeconds(RankBadgeAnim.GetCurrentAnimatorStateInfo(0).length);
        RankImage.color = new Color(1, 1, 1, 1);
        // The badge sprite is swapped only after the fade-out has finished, so the change is
        // hidden.
        RankImage.sprite = RankingManager.CurrentRank.rankBadge;
        RankLightAnim.Play("LightOpen", -1, 0);
        RankBadgeAnim.Play("NewBadgeAnim");
        yield return wfef;
        yield return new WaitForSeconds(RankBadgeAnim.GetCurrentAnimatorStateInfo(0).length);
        isAnimationPlaying = false;
    }
}
