/*
 * Switches the UI between screens, keeping only one of the screens it manages active at a time and
 * tracking the current and previous UIScreenType. Each Open method calls ChangeCanvas with its
 * type and screen object. A request for the menu may be sent on to the screenshot or congrats
 * screen instead. The first instance becomes Instance and any duplicate is destroyed.
 */
using UnityEngine;

public class UIScreenController : MonoBehaviour
{
    private static UIScreenController instance;
    public static UIScreenController Instance => instance;
    private UIScreenType previousScreenType;
    public UIScreenType PreviousScreenType => previousScreenType;
    private UIScreenType currentScreenType;
    public UIScreenType CurrentScreenType => currentScreenType;


    private GameObject openedScreen;
    public FirstScreen firstScreen;
    public MenuScreen menuScreen;
    public LoadingScreen loadingScreen;
    public GameScreen gameScreen;
    public EndGameScreen resultScreen;
    public ShareScreenshotScreen screenshotScreen;
    public TutorialScreen tutorialScreen;
    public SkinScreen skinsScreen;
    public CongratsScreen congratsScreen;
    public AchievementScreen achievementScreen;
    public GameObject connectionLostScreen;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // A player with recorded play time goes straight to the menu; anyone else sees the first
        // screen.
        if (ScoreManager.TotalPlayTime > 0)
        {
            OpenMenuScreen();
        }
        else
        {
            OpenFirstScreen();
        }
    }
    public void ChangeCanvas(UIScreenType type, GameObject screenObject)
    {
        // Opening the same type twice in a row makes the previous type equal the current one.
        previousScreenType = currentScreenType;
        currentScreenType = type;
        

        // The old screen is hidden before the new one is shown. If both are the same object, it is
        // turned off and on again, so its OnDisable and OnEnable run.
        if (openedScreen != null)
        {
            openedScreen.SetActive(false);
        }
        if (screenObject != null)
        {
            screenObject.SetActive(true);
        }



        // A null screenObject hides the old screen and leaves none tracked, so the next call has
        // nothing to hide.
        openedScreen = screenObject;
    }
    public void OpenMenuScreen()
    {
        // CheckItems runs first so that IndexList is current for the check below. A pending
        // screenshot takes priority over new skins, and after either redirect CurrentScreenType is
        // Screenshot or Congrats, not Menu.
        SkinCollection.Instance.CheckItems();

        if (GameManager.Instance.screenshotTaken)
        {
            OpenScreenshotScreen();
            return;
        }
        if (SkinCollection.Instance.IndexList.Count > 0)
        {
            OpenCongratsScreen();
            return;
        }
        ChangeCanvas(UIScreenType.Menu, menuScreen.gameObject);
    }
    public void OpenFirstScreen()
    {
        ChangeCanvas(UIScreenType.First, firstScreen.gameObject);
    }
    public void OpenGameScreen()
    {
        ChangeCanvas(UIScreenType.Game, gameScreen.gameObject);
    }
    public void OpenLoadingScreen()
    {
        ChangeCanvas(UIScreenType.Loading, loadingScreen.gameObject);
    }
    public void OpenResultScreen()
    {
        ChangeCanvas(UIScreenType.Result, resultScreen.gameObject);
    }
    public void OpenScreenshotScreen()
    {
        ChangeCanvas(UIScreenType.Screenshot, screenshotScreen.gameObject);
    }
    public void OpenTutorialScreen()
    {
        ChangeCanvas(UIScreenType.Tutorial, tutorialScreen.gameObject);
    }
    public void OpenSkinsScreen()
    {
        ChangeCanvas(UIScreenType.Skins, skinsScreen.gameObject);
    }
    public void OpenCongratsScreen()
    {
        ChangeCanvas(UIScreenType.Congrats, congratsScreen.gameObject);
    }
    public void OpenAchievementScreen()
    {
        ChangeCanvas(UIScreenType.Achievement, achievementScreen.gameObject);
    }
}
