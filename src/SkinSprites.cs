/*
 * Serializable, so Unity saves a skin's two sprites, its name and its index inside inspector
 * lists.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinSprites
{
    public Sprite skin;
    public Sprite hands;
    public string skinName;
    public int index;
}
