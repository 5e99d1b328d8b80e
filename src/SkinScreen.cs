using UnityEngine.UI;

public class SkinScreen : UIScreen
{
    public Button backButton;

    private void Awake()
    {
        backButton.onClick.AddListener(() => UIScreenController.Instance.OpenMenuScreen());
    }

    // The flag tells SkinStoreManager whether the app was quit or paused on this screen.
    protected override void ShowScreen()
    {
        base.ShowScreen();
        SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen] = true;
    }

    protected override void HideScreen()
    {
        base.HideScreen();
        SkinStoreManager.Instance.UIScreensEnableCheck[SkinStoreManager.UIScreens.SkinScreen] = false;
    }
}
