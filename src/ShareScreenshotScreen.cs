using DalraVo.TransportLayer;
using UnityEngine.UI;

/// <summary>
/// Shows the screenshot taken during the last match, to share it or close it.
/// </summary>
public class ShareScreenshotScreen : UIScreen
{
    public RawImage screenshotImage;
    public Button shareButton;
    public Button closeButton;

    private void Awake()
    {
        shareButton.onClick.AddListener(() =>
        {
            TransportLayer.ShareMediaManager.ShareOnInstagram("Hey! Check out my last match! ", Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotTexture, InstagramShareType.CHOOSER);
        });
        closeButton.onClick.AddListener(() =>
        {
            // Cleared first, so the menu routing does not bring this screen back.
            GameManager.Instance.screenshotTaken = false;
            UIScreenController.Instance.OpenMenuScreen();
        });
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotTexture;
    }
}
