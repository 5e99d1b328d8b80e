/*
 * Runs the achievements screen: it sets up the ranking, achievement and currency panels, shows
 * seasonal event counters, and plays a "collected stars" effect that flies pooled star objects
 * toward the currency panel. Star objects move between a deactivated pool and an active list:
 * PlayCollectedStarAnim draws from the pool, Update returns finished stars, and HideScreen
 * forcibly returns all of them. A separate coroutine replays the currency panel's change
 * animation, and the isAnimationPlaying flag stops it from restarting while a run is still going.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementScreen : UIScreen
{
    public Button closeButton;

    public RankingPanel RankingPanel;

    public AchievementPanel AchievementPanel;

    public CurrencyPanel CurrencyPanel;

    public GameObject WebGlLock;

    public Button LockClose;

    public Button googlePlayButton;

    public Button appStoreButton;

    public GameObject AnimStarPrefab;

    public GameObject AnimStarContainer;

    public RectTransform StarCurrencyImage;

    /// <summary>
    /// World-space point the stars fly to, 1.6 units right of the currency panel's position as
    /// measured in Awake.
    /// </summary>
    private Vector3 starEndPos;

    private Animator currencyInfoAnimator;

    public TextMeshProUGUI easterEggText;

    public TextMeshProUGUI goldenEggText;

    public TextMeshProUGUI halloweenCandyText;

    /// <summary>
    /// Stars currently flying; every pooled StarAnim is in exactly one of these two lists.
    /// </summary>
    private List<StarAnim> _activeStars = new List<StarAnim>();

    private List<StarAnim> _deActiveStars = new List<StarAnim>();
    private bool isAnimationPlaying;

    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    private void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            UIScreenController.Instance.OpenMenuScreen();
        });

        currencyInfoAnimator = CurrencyPanel.GetComponent<Animator>();
        
        // Pre-creates 50 inactive stars; CollectedStarAnim only draws from this pool and never
        // instantiates more.
        FillAnimStarPool(50);

        RankingPanel.Initialize();
        AchievementPanel.Initialize();

        // Captured once here, so if the currency panel moves later the stars still target its old
        // position.
        starEndPos = new Vector3(CurrencyPanel.transform.position.x + 1.6f, CurrencyPanel.transform.position.y, CurrencyPanel.transform.position.z);
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        AchievementPanel.ShowPanel();
        RankingPanel.ShowPanel();
        CurrencyPanel.ShowPanel();

        EasterEggIndicator();
    }

    private void Update()
    {
        // Completed stars are collected into a separate list first because _activeStars cannot be
        // changed while it is being enumerated.
        if (_activeStars.Count > 0)
        {
            var AnimCompleted = _activeStars.Where(s => s.isCompleted).ToList();
            foreach (var item in AnimCompleted)
            {
                if (item.isCompleted)
                {
                    item.StopStarAnim();
                    _activeStars.Remove(item);
                    _deActiveStars.Add(item);
                }
            }
        }
    }

    protected override void HideScreen()
    {
        base.HideScreen();

        if (_activeStars.Count > 0)
        {
            // Iterates over a copy so items can be removed from _activeStars inside the loop.
            var activeYildizList = _activeStars.ToList();
            foreach (var item in activeYildizList)
            {
                item.StopStarAnim();
                _activeStars.Remove(item);
                _deActiveStars.Add(item);
            }
        }

        // this is a backup for star transform values
        StarCurrencyImage.localScale = new Vector3(1, 1, 1);
        StarCurrencyImage.rotation = Quaternion.identity;

        // Clears the flag so the next PlayCollectedStarAnim restarts the currency animation.
        isAnimationPlaying = false;
    }

    private void FillAnimStarPool(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var star = Instantiate(AnimStarPrefab, Vector3.zero, Quaternion.identity, AnimStarContainer.transform);
            star.SetActive(false);
            _deActiveStars.Add(star.GetComponent<StarAnim>());
        }
    }

    /// <summary>
    /// Activates one star every 0.05 seconds. If the pool is empty that star is skipped, but the
    /// delay still runs, so the total duration stays the same.
    /// </summary>
    public IEnumerator CollectedStarAnim(Vector3 startPos, Vector3 endPos, int collectedCount)
    {
        for (int i = 0; i < collectedCount; i++)
        {
            if (_deActiveStars.Count > 0)
            {
                var star = _deActiveStars[0];
                _deActiveStars.Remove(star);
                _activeStars.Add(star);
                star.SetPositions(startPos, endPos);
                star.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void PlayCollectedStarAnim(Vector3 startPos, int collectedCount)
    {
        // Large rewards are compressed so the effect stays short. For example, 100 stars gives 5 +
        // 10 = 15 sprites and 50 gives 5 + 7 = 12, while counts up to 5 are used as they are.
        if (collectedCount > 5)
        {
            collectedCount = 5 + (int)Mathf.Sqrt(collectedCount);
        }

        // Stars from overlapping calls share one run of the currency animation instead of
        // restarting it each time.
        if (!isAnimationPlaying)
        {
            StartCoroutine(CurrencyChangeAnimation());
        }
        // Uses the fixed starEndPos rather than a caller-supplied target.
        StartCoroutine(CollectedStarAnim(startPos, starEndPos, collectedCount));
    }

    private IEnumerator CurrencyChangeAnimation()
    {
        isAnimationPlaying = true;
        currencyInfoAnimator.Play("CurrencyInfoChange", -1, 0f);
        // Waits one frame so that GetCurrentAnimatorStateInfo reports the newly played state and
        // its length, not the previous state.
        yield return wfef;
        yield return new WaitForSeconds(currencyInfoAnimator.GetCurrentAnimatorStateInfo(0).length);
        isAnimationPlaying = false;
    }

    /// <summary>
    /// Shows the event counters only for the active seasonal event; the egg and candy counters are
    /// hidden first so a previous event's state does not linger.
    /// </summary>
    private void EasterEggIndicator()
    {
        easterEggText.transform.parent.gameObject.SetActive(false);
        goldenEggText.transform.parent.gameObject.SetActive(false);
        halloweenCandyText.transform.parent.gameObject.SetActive(false);

        if(ClownEvents.Instance.CurrentEvent.isEnable)
        {
            // Matches on the map type's name as a string. Any event whose map type is neither of
            // these cases leaves all three counters hidden.
            switch (MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName).ToString())
            {
                case "EasterEvent":
                    easterEggText.transform.parent.gameObject.SetActive(true);
                    goldenEggText.transform.parent.gameObject.SetActive(true);

                    easterEggText.text = ScoreManager.TotalCollectedEggCount.ToString();
                    goldenEggText.text = ScoreManager.TotalCollectedGoldenEggCount.ToString();
                    break;
                case "HalloweenEvent":
                    halloweenCandyText.transform.parent.gameObject.SetActive(true);

                    halloweenCandyText.text = ScoreManager.TotalCollectedHalloweenCandyCount.ToString();
                    break;
            }
        }
    }
}
