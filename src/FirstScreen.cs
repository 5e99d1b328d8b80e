/*
 * Entry screen whose play button starts a campaign run through the tutorial screen; it also clears
 * the event-play flag on start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstScreen : MonoBehaviour
{
    public Button playButton;

    public RectTransform ScreenContainer;

    void Start()
    {
        playButton.onClick.AddListener(StartGame);
        GameManager.Instance.isEventPlayActive = false;
    }

    public static void StartGame()
    {
        // Must be set before opening the tutorial screen so it knows the run came from the
        // campaign.
        TutorialScreen.from = GameStates.CAMPAIGN;
        UIScreenController.Instance.OpenTutorialScreen();
    }
}
