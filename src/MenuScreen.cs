/*
 * Main menu: Awake wires four buttons, each sending its analytic event before acting. Play and
 * event play set GameManager's event flag, then open the try-skin popup with a random skin.
 */
using UnityEngine.UI;

public class MenuScreen : UIScreen
{
    public Button playButton;
    public Button eventPlayButton;
    public Button skinsButton;
    public Button achievementButton;
    public TrySkinPopup trySkinPopup;

    /// <summary>
    /// Listeners are added once here, so reopening the screen through ShowScreen does not stack
    /// handlers.
    /// </summary>
    private void Awake()
    {
        playButton.onClick.AddListener(Play);
        eventPlayButton.onClick.AddListener(EventPlay);
        skinsButton.onClick.AddListener(() =>
        {
            AnalyticUtility.SendEvent(AnalyticUtility.MainMenuSkins);
            UIScreenController.Instance.OpenSkinsScreen();
        });
        achievementButton.onClick.AddListener(() =>
        {
            AnalyticUtility.SendEvent(AnalyticUtility.MainMenuAchievement);
            UIScreenController.Instance.OpenAchievementScreen();
        });
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        // Event play is offered only while the current event is enabled.
        eventPlayButton.gameObject.SetActive(ClownEvents.Instance.CurrentEvent.isEnable);
    }

    private void Play()
    {
        AnalyticUtility.SendEvent(AnalyticUtility.MainMenuPlay);
        // Play and EventPlay differ only in their analytic event and this flag; the popup is the
        // next step either way.
        GameManager.Instance.isEventPlayActive = false;
        trySkinPopup.ShowScreen(SkinStoreManager.Instance.GetRandomSkin());
    }

    private void EventPlay()
    {
        AnalyticUtility.SendEvent(AnalyticUtility.MainMenuEventPlay);
        GameManager.Instance.isEventPlayActive = true;
        trySkinPopup.ShowScreen(SkinStoreManager.Instance.GetRandomSkin());
    }
}
