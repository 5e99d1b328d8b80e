/*
 * A skin asset whose unlock state and chosen variant persist in PlayerPrefs. Opened reads a 0/1
 * flag under a key built from name, written by SetOpenStatus. SkinSprites returns the single
 * sprite set, or, for Multiple skins, the variant whose "skinName_index" string matches the stored
 * selection.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "SkinSystem/Skin", fileName = "NewSkin")]
public class SkinSettings : ScriptableObject
{
    public string name;
    public string description;

    public SkinType skinType;
    public SkinCondition skinCondition;
    public SkinPlatform skinPlatform;
    public int limit;
    public double watchAgainHourLimit;

    public SkinSprites skinSprites;
    public SkinSprites[] multipleSkinSprites;

    public bool onlyForMobile;

    private string tag;

    /// <summary>
    /// Built once and cached, e.g. name "Red" gives "Skin_Red".
    /// </summary>
    public string openedTag
    {
        get
        {
            if (string.IsNullOrEmpty(tag))
                tag = string.Format("Skin_{0}", name);

            return tag;
        }
    }

    public void SetOpenStatus(bool val)
    {
        PlayerPrefs.SetInt(openedTag, val ? 1 : 0);
    }

    public bool Opened
    {
        get
        {
            // Only condition skins are locked; the others count as opened from the start.
            return skinType != SkinType.Condition || PlayerPrefs.GetInt(openedTag, 0) == 1;
        }
    }

    public string selectedMultipleIndex
    {
        get
        {
            // One key shared by every skin asset; the default, e.g. "Knight_2", is the first
            // variant, so the array needs an element.
            return PlayerPrefs.GetString("SelectedMultipleIndex", string.Format("{0}_{1}", multipleSkinSprites[0].skinName, multipleSkinSprites[0].index));
        }

        set
        {
            PlayerPrefs.SetString("SelectedMultipleIndex", value);
        }
    }

    public SkinSprites RandomMultipleSkinSprite()
    {
        return multipleSkinSprites[UnityEngine.Random.Range(0, multipleSkinSprites.Length)];
    }

    public SkinSprites SkinSprites
    {
        get
        {
            if (skinType == SkinType.Multiple)
                return multipleSkinSprites.Single(ss => string.Format("{0}_{1}", ss.skinName, ss.index) == selectedMultipleIndex);

            return skinSprites;
        }
        set
        {
            if (skinType == SkinType.Multiple)
                selectedMultipleIndex = string.Format("{0}_{1}", value.skinName, value.index);
            skinSprites = value;
        }
    }
}
