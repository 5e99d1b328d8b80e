/*
 * Holds the skin store asset and hands out skins: either the selected skin, whose index is kept in
 * PlayerPrefs, or a random skin weighted toward the first few entries. The first instance to wake
 * becomes Instance, and later duplicates destroy their GameObject. Other code marks which screens
 * are open in UIScreensEnableCheck. On quit or pause, an open skin screen sets SkinMenuCheck, a
 * flag stored per application version.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinStoreManager : MonoBehaviour
{
    private static SkinStoreManager instance;
    public static SkinStoreManager Instance => instance;

    public enum UIScreens
    {
        None = 0,
        MenuScreen,
        GameScreen,
        CongratsScreen,
        SkinScreen
    }

    /// <summary>
    /// Has a key for every UIScreens value, so reading it in the quit and pause handlers never hits
    /// a missing key; every entry starts as false.
    /// </summary>
    public Dictionary<UIScreens, bool> UIScreensEnableCheck = new Dictionary<UIScreens, bool>
    {
        {UIScreens.None, false},
        {UIScreens.MenuScreen, false},
        {UIScreens.GameScreen, false},
        {UIScreens.CongratsScreen, false},
        {UIScreens.SkinScreen, false},
    };

    [SerializeField] private SkinStore skinStore;


    public static string LastDailyPlayDate
    {
        get => PlayerPrefs.GetString("LastDailyPlayDate", "None");
        set => PlayerPrefs.SetString("LastDailyPlayDate", value);
    }
    public static int ConsecutiveDailyPlay
    {
        get => PlayerPrefs.GetInt("ConsecutiveDailyPlay", 1);
        set => PlayerPrefs.SetInt("ConsecutiveDailyPlay", value);
    }

    protected static string GetVersion => Application.version;

    public static bool SkinMenuCheck
    {
        // The key includes Application.version, so after an update the flag reads false again
        // until it is set.
        get => PlayerPrefs.GetInt("SkinMenuCheck_" + GetVersion, 0) == 1;
        set => PlayerPrefs.SetInt("SkinMenuCheck_" + GetVersion, value ? 1 : 0);
    }

    public int SelectedSkinIndex
    {
        get => PlayerPrefs.GetInt("SelectedSkinIndex", 0);
        set => PlayerPrefs.SetInt("SelectedSkinIndex", value);
    }
    public SkinStore SkinStore => skinStore;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public int SkinCount()
    {
        return skinStore.skins.Count;
    }
    public SkinSprites GetRandomSkin()
    {
        int randomIndex = GetRandomSkinIndex();
        // Index 0 returns one of its several sprite sets through RandomMultipleSkinSprite, while
        // every other index returns its single SkinSprites.
        if (randomIndex == 0)
        {
            return skinStore.skins[randomIndex].RandomMultipleSkinSprite();
        }
        return skinStore.skins[randomIndex].SkinSprites;
    }
    public int GetRandomSkinIndex()
    {
        // Random.Range(0, 100) on ints gives 0 to 99. A roll of 0 to 24 (25%) returns 0; 25 to 50
        // (26%) picks from 1 to 4; 51 to 99 (49%) picks from 1 to Count minus 1.
        int random = Random.Range(0, 100);
        if (random <= 50)
        {
            if (random < 25)
            {
                return 0;
            }
            return Random.Range(1, 5);
        }
        return Random.Range(1, skinStore.skins.Count);
    }
    private void OnApplicationQuit()
    {
        if (UIScreensEnableCheck[UIScreens.SkinScreen])
        {
            // Nothing in this class sets the flag back to false.
            SkinMenuCheck = true;
        }
    }
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (UIScreensEnableCheck[UIScreens.SkinScreen])
            {
                SkinMenuCheck = true;
            }
        }
    }

    internal SkinSprites GetSelectedSkin()
    {
        // If the stored index is past the end of the list, or points at a skin that is not Opened,
        // it is reset to 0 in PlayerPrefs. Skin 0 is then returned without checking whether it is
        // Opened.
        if ((skinStore.skins.Count - 1) >= SelectedSkinIndex && skinStore.skins[SelectedSkinIndex].Opened)
        {
            return skinStore.skins[SelectedSkinIndex].SkinSprites;
        }
        SelectedSkinIndex = 0;
        return skinStore.skins[SelectedSkinIndex].SkinSprites;
    }
}
