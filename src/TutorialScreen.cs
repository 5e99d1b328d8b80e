/*
 * The continue button starts a ClosingBorder match on the Classic map with the selected skin,
 * passing false as the second argument.
 */
using UnityEngine.UI;

public class TutorialScreen : UIScreen
{
    public static GameStates from;

    public Button continueButton;

    private void Awake()
    {
        continueButton.onClick.AddListener(StartMatch);
    }

    private void StartMatch()
    {
        GameManager.Instance.StartGame(GameMode.ClosingBorder, false, SkinStoreManager.Instance.GetSelectedSkin(), MapType.Classic);
    }
}
