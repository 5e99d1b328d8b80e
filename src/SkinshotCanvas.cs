/*
 * Shows skin number skinIndex from the store on one image and uses its hands sprite for both
 * hands; it needs SkinStoreManager.Instance and a valid index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinshotCanvas : MonoBehaviour
{
    public Image skinImage;
    public Image skinHandLeft;
    public Image skinHandRigth;
    public void SetSkin(int skinIndex)
    {
        SkinSprites skinSprites = SkinStoreManager.Instance.SkinStore.skins[skinIndex].SkinSprites;

        skinImage.sprite = skinSprites.skin;
        skinHandRigth.sprite = skinSprites.hands;
        skinHandLeft.sprite = skinSprites.hands;
    }
}
