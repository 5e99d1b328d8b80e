/*
 * Drives the in-match HUD: ammo, alive and kill counts, seasonal event counters, the minimap
 * character pointer, the shrinking area indicator, power-up slots and a screenshot button. A
 * single instance is published through a static property for other code to call. The screenshot
 * button slides in and back out on a timed coroutine each time the screen shows. Taking a shot
 * hides the HUD groups during capture and then shows the result. EndGame waits briefly, optionally
 * captures a scoreboard shot and then shows results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameScreen : UIScreen
{
    private static GameScreen _instance;
    public static GameScreen Instance { get { return _instance; } }

    public RectTransform CharacterPointer;
    public RectTransform areaIndicator;
    private Vector2 initialAreaIndicatorSize;
    public Transform ammoInfo;
    public Text ammoAmountText;
    public Text aliveCount;
    public Text killCount;

    public Text easterEggCount;
    public Text goldenEggCount;
    public Text halloweenCandy;

    public CanvasGroup ControllerContainer;
    public CanvasGroup MidGroupContainer;
    public RectTransform topRight;
    public RectTransform topLeft;

    public GameObject InventoryWeb;

    public Button takeScreenshot;
    public Animator screenshotAnim;
    public RectTransform screenshotHolderRect;
    public RawImage screenshotImage;
    [HideInInspector]
    public RectTransform ssButtonRect;
    [HideInInspector]
    public Vector2 startingPos;
    Vector2 endPos;
    bool isOpen = false;

    public List<PowerUpItem> powerUps;

    private WaitForSeconds wf1s = new WaitForSeconds(1f);
    private WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    private WaitForSeconds wf5s = new WaitForSeconds(5f);

    Vector2 widthStart = new Vector2(580, 128);
    Vector2 widthEnd = new Vector2(390, 128);

    void Awake()
    {
        // Last Awake wins; other code reaches the HUD only through Instance.
        _instance = this;
        ssButtonRect = (RectTransform)takeScreenshot.transform;
        takeScreenshot.onClick.AddListener(() =>
        {
            StartCoroutine(TakeScreenshot());
            GameManager.Instance.screenshotTaken = true;
            ssButtonRect.anchoredPosition = startingPos;
        });
        WebGlConfigtarions();
        // The button's layout position is recorded as the home position for the slide animation;
        // the shown position keeps the same y with x at -195.
        startingPos = ssButtonRect.anchoredPosition;
        endPos = new Vector2(-195, startingPos.y);

        //Width Calculation
        var width = (int)Values.Instance.uiCanvasRect.sizeDelta.y / 5 * 5;
        // Rounds the canvas height down to a multiple of 5 (1082.7 -> 1082 -> 216 -> 1080) and
        // uses it as the width, while the full height is kept.
        screenshotHolderRect.sizeDelta = new Vector2(width, Values.Instance.uiCanvasRect.sizeDelta.y);
    }

    private void Update()
    {
        SetCharacterPointerPosition();
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        GameManager.Instance.GameFlag = true;
        ssButtonRect.anchoredPosition = startingPos;
        // Starting at normalized time 1 puts the screenshot animation in its end pose without
        // playing it.
        screenshotAnim.Play("TakeScreenshot", 0, 1);
        takeScreenshot.enabled = true;
        StartCoroutine(WaitForButtonMove(endPos, 0.3f));

        SetEventIndicator();
    }

    /// <summary>
    /// After 5 seconds the button slides to end over the given seconds, and after another 5 seconds
    /// it slides back.
    /// </summary>
    IEnumerator WaitForButtonMove(Vector2 end, float seconds)
    {
        yield return wf5s;
        isOpen = true;
        yield return StartCoroutine(MoveOverSeconds(startingPos, end, seconds));
        yield return wf5s;
        isOpen = false;
        yield return StartCoroutine(MoveOverSeconds(end, startingPos, seconds));
    }

    IEnumerator MoveOverSeconds(Vector2 start, Vector2 end, float seconds)
    {
        float elapsedTime = 0;
        while (elapsedTime <= seconds)
        {
            // Lerp fraction is elapsed/seconds. The explicit assignment after the loop makes sure
            // the button ends exactly on end, since the last frame can stop short of 1.
            ssButtonRect.anchoredPosition = Vector2.Lerp(start, end, (elapsedTime / seconds));
            elapsedTime += Time.deltaTime;
            yield return wfef;
        }
        ssButtonRect.anchoredPosition = end;
    }

    public void ShowAmmoInfo()
    {
        ammoInfo.gameObject.SetActive(true);
    }

    public void HideAmmoInfo()
    {
        ammoInfo.gameObject.SetActive(false);
    }

    public void SetAmmoAmountText(int amount)
    {
        ammoAmountText.text = amount.ToString();
    }

    public void AddPowerUp(PowerUpType powerUpType)
    {
        // Only the first slot with a matching type is incremented; with no match nothing changes.
        for (int i = 0; i < powerUps.Count; i++)
        {
            if (powerUps[i].PowerUpType == powerUpType)
            {
                powerUps[i].IncreaseCount();
                break;
            }
        }
    }

    protected override void HideScreen()
    {
        base.HideScreen();

        for (int i = 0; i < powerUps.Count; i++)
        {
            powerUps[i].ResetItem();
        }
    }

    public void SetAreaIndicatorPergentage(float pergentage)
    {
        // The unscaled size is captured lazily on the first call and reused afterwards, so the
        // percentage always scales the original size. For example, 50 halves it.
        if (initialAreaIndicatorSize == Vector2.zero)
        {
            initialAreaIndicatorSize = areaIndicator.sizeDelta;
        }
        areaIndicator.sizeDelta = (initialAreaIndicatorSize * pergentage) / 100;
    }

    public void SetAliveCount(int count)
    {
        aliveCount.text = count.ToString();
    }

    public void SetKillCount(int count)
    {
        killCount.text = count.ToString();
    }

    private void SetEventIndicator()
    {
        easterEggCount.transform.parent.gameObject.SetActive(false);
        goldenEggCount.transform.parent.gameObject.SetActive(false);
        halloweenCandy.transform.parent.gameObject.SetActive(false);

        // Uses GameManager's EventPlay flag rather than the event's enabled state, so the counters
        // only show during an event match. Each one starts at 0.
        if (GameManager.Instance.EventPlay)
        {
            switch (MapGenerator.Instance.GetMapType(ClownEvents.Instance.CurrentEvent.EventName).ToString())
            {
            case "EasterEvent":
                easterEggCount.transform.parent.gameObject.SetActive(true);
                goldenEggCount.transform.parent.gameObject.SetActive(true);
                easterEggCount.text = 0.ToString();
                goldenEggCount.text = 0.ToString();
                break;
            case "HalloweenEvent":
                halloweenCandy.transform.parent.gameObject.SetActive(true);
                halloweenCandy.text = 0.ToString();
                break;
            }
        }
    }

    public void SetEasterEggCount(int count)
    {
        easterEggCount.text = count.ToString();
    }

    public void SetGoldenEggCount(int count)
    {
        goldenEggCount.text = count.ToString();
    }

    public void SetHalloweenCandyCount(int count)
    {
        halloweenCandy.text = count.ToString();
    }

    private void SetCharacterPointerPosition()
    {
        if (GameManager.Instance.playerCharacter.IsAlive)
        {
            // Maps world position to the minimap by dividing by MapSize and scaling by 150. For
            // example, a player at x = MapSize/2 is placed at x = 75.
            CharacterPointer.anchoredPosition = (GameManager.Instance.playerCharacter.rigidbody.position / Values.Instance.MapSize) * 150;
        }
    }

    public void EndGame()
    {
        StartCoroutine(EndGameDelay());
    }

    IEnumerator EndGameDelay()
    {
        GameManager.Instance.UpdateScoreData();
        GameManager.Instance.EventPlay = false;

        // A win continues after one frame, while other ranks wait 2 seconds before the results.
        if (ScoreManager.LastRank == 1)
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSeconds(2);
        }
        DamageScreen.Instance.ResetDamageScreen();

        if (GameManager.Instance.screenshotTaken)
        {
            // A scoreboard screenshot is only made if the player took a screenshot during this
            // match.
            CaptureScreenshot.instance.TakeScreeshotWithScoreboard(ScoreManager.LastRank, ScoreManager.LastKill, (int)ScoreManager.LastSurviveTime, null);
        }
        CameraShake.Instance.isShaking = false;
        GameManager.Instance.ShowResult();
    }

    public IEnumerator TakeScreenshot()
    {
        int gap = (int)(Values.Instance.uiCanvasRect.sizeDelta.x - screenshotHolderRect.sizeDelta.x) / 2;
        // HUD groups are faded to zero alpha, not deactivated, so that only the game view is
        // captured; they are restored right after the capture coroutine finishes.
        ControllerContainer.alpha = 0;
        MidGroupContainer.alpha = 0;
        topRight.GetComponent<CanvasGroup>().alpha = 0;
        topLeft.GetComponent<CanvasGroup>().alpha = 0;
        NotificationSystem.Instance.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        takeScreenshot.enabled = false;
        takeScreenshot.gameObject.SetActive(false);
        yield return StartCoroutine(CaptureScreenshot.instance.TakeScreenshotCoroutine());
        ControllerContainer.alpha = 1;
        MidGroupContainer.alpha = 1;
        topRight.GetComponent<CanvasGroup>().alpha = 1;
        topLeft.GetComponent<CanvasGroup>().alpha = 1;
        NotificationSystem.Instance.gameObject.GetComponent<CanvasGroup>().alpha = 1;
        takeScreenshot.gameObject.SetActive(true);
        screenshotAnim.Play("TakeScreenshot", 0, 0f);
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotTexture;
        yield return wf1s;
        // The button is re-enabled one second after the preview animation starts, so taps during
        // that time are ignored.
        takeScreenshot.enabled = true;
    }

    void WebGlConfigtarions()
    {

    }
}
