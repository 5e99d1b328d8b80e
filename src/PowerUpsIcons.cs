using System;
using UnityEngine;

public enum PowerUpType
{
    Speed,
    Shield
}

/// <summary>
/// Icon and message of the popup shown when a power-up of Type is picked up.
/// </summary>
[Serializable]
public class PowerUpsIcons
{
    public PowerUpType Type;
    public Sprite Icon;
    public string Message;
}
