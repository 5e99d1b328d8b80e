/*
 * Shows each newly unlocked skin in turn: it draws skin indices from the front of SkinCollection's
 * IndexList, displays that skin's head and hand sprites, and logs an unlock popup event. The close
 * button calls the same ChangeStatus, so each tap moves to the next queued skin, and once the
 * queue is empty it leaves for the skins screen or the menu. The Instagram button shares a capture
 * of the current skin, reusing the cached texture when it already matches this skin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DalraVo.TransportLayer;

public class CongratsScreen : UIScreen
{
    public GameObject panel;
    public Button closeButton;
    public Image skinHead;
    public Image skinHandLeft;
    public Image skinHandRight;
    public Button instagramButton;
    string nameOfSkin;
    private SkinSprites currentSkinSprites;
    private int currentIndex;
    private int shotenIndex;
    public Sprite twitterSprite;

    public void Awake()
    {
        closeButton.onClick.AddListener(ChangeStatus);
        instagramButton.onClick.AddListener(ShareOnInstagram);
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        // Reset before ChangeStatus dequeues the first skin.
        currentIndex = -1;
        ChangeStatus();


        // nameOfSkin is whatever ChangeStatus just set, so the analytics events must come after
        // that call.
        AnalyticUtility.SendEvent(string.Format("UI_Popup_UnlockedSkin_{0}", nameOfSkin));
        AnalyticUtility.LogUI_PopupEvent("UnlockedSkin", nameOfSkin);
    }

    public void ChangeStatus()
    {
        if (SkinCollection.Instance.IndexList.Count > 0)
        {
            currentIndex = SkinCollection.Instance.IndexList[0];
            currentSkinSprites = SkinStoreManager.Instance.SkinStore.skins[currentIndex].SkinSprites;
            skinHead.sprite = currentSkinSprites.skin;
            skinHandLeft.sprite = currentSkinSprites.hands;
            skinHandRight.sprite = currentSkinSprites.hands;

            nameOfSkin = currentSkinSprites.skinName;
            // Removes the shown index so the next call shows the next unlocked skin.
            SkinCollection.Instance.IndexList.RemoveAt(0);
        }
        else
        {
            // Returns to the skins screen only if the player came from there; any other origin
            // goes to the menu.
            if (UIScreenController.Instance.PreviousScreenType == UIScreenType.Skins)
            {
                UIScreenController.Instance.OpenSkinsScreen();
            }
            else
            {
                UIScreenController.Instance.OpenMenuScreen();
            }
        }
    }

    public void ShareOnInstagram()
    {
        // Disabled so repeated taps cannot start another capture or share while one is in
        // progress.
        instagramButton.enabled = false;
        var skinShotTexture = CaptureScreenshot.instance.SkinShotTexture;
        // The cached capture is reused only when its texture name equals the current skin name.
        // Otherwise a new capture of currentIndex is taken and shared from the callback.
        if (skinShotTexture == null || (!skinShotTexture.name.Equals(currentSkinSprites.skinName)))
        {
            CaptureScreenshot.instance.TakeSkinShoot(currentIndex, () =>
            {
                // The button comes back whether or not the capture yields a texture, so a tap can retry.
                instagramButton.enabled = true;
                if (CaptureScreenshot.instance.SkinShotTexture != null)
                {
                    TransportLayer.ShareMediaManager.ShareOnInstagram("Hey! Check out #mobgio. I've got a new skin! ", Utils.StorePageURL, CaptureScreenshot.instance.SkinShotTexture, InstagramShareType.CHOOSER);

                    AnalyticUtility.SendEvent(string.Format("UI_Button_UnlockedSkinPopup_Instagram_{0}", nameOfSkin));
                    AnalyticUtility.LogUI_ButtonEvent("UnlockedSkinPopup", "Instagram", nameOfSkin);
                    AppTrackingAnalyticUtility.ShareSkinEvent();
                }
            });
        }
        else
        {
            TransportLayer.ShareMediaManager.ShareOnInstagram("Hey! Check out #mobgio. I've got a new skin! ", Utils.StorePageURL, skinShotTexture, InstagramShareType.CHOOSER);
            instagramButton.enabled = true;

            AnalyticUtility.SendEvent(string.Format("UI_Button_UnlockedSkinPopup_Instagram_{0}", nameOfSkin));
            AnalyticUtility.LogUI_ButtonEvent("UnlockedSkinPopup", "Instagram", nameOfSkin);
            AppTrackingAnalyticUtility.ShareSkinEvent();
        }
    }
}
