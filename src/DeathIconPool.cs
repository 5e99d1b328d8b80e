using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Death icons of the current match; every icon given out comes back when a new map is made.
/// </summary>
public class DeathIconPool : Pool<DeathIcon>
{
    private static DeathIconPool instance;
    public static DeathIconPool Instance => instance;

    public int poolSize = 20;

    private readonly List<DeathIcon> givenItems = new List<DeathIcon>();

    private void Awake()
    {
        instance = this;
        SetInitialPosition(Vector2.one * -200);
        Warm(poolSize);
    }

    public override DeathIcon GetItem()
    {
        DeathIcon icon = base.GetItem();
        if (icon != null)
            givenItems.Add(icon);
        return icon;
    }

    public override void ReturnItem(DeathIcon item)
    {
        // Only icons out of the pool go back, so a double return cannot queue one twice.
        if (givenItems.Remove(item))
            base.ReturnItem(item);
    }

    public void ResetIcons()
    {
        for (int i = givenItems.Count - 1; i >= 0; i--)
            ReturnItem(givenItems[i]);
    }
}
