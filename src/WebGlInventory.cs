/*
 * Shows the held weapon and a second inventory weapon as sprites, and SecondaryEnable shows or
 * hides the second slot's container. Instance is whichever object ran Awake last.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebGlInventory : MonoBehaviour
{
    private static WebGlInventory _instance;

    public static WebGlInventory Instance => _instance;

    public Image HandedWep;
    public GameObject InventoryContainer;
    public Image InventoryWep;
    private bool secondaryEnable;

    private void Awake()
    {
        _instance = this;
    }

    public void SetPrimary(Sprite _image)
    {
        HandedWep.sprite = _image;
    }
    public void SetSecondary(Sprite _image)
    {
        InventoryWep.sprite = _image;
    }

    public bool SecondaryEnable
    {
        get => secondaryEnable;
        set
        {
            secondaryEnable = value;
            // The field starts false, but the container keeps its scene state until this setter
            // first runs.
            InventoryContainer.SetActive(secondaryEnable);
        }
    }
}
