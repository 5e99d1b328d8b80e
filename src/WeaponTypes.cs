/// <summary>
/// Index 0 is the bare-hand weapon; MapGenerator never places it on the map.
/// </summary>
public enum MeleeWeaponType
{
    Fist,
    Knife,
    Axe
}

public enum RangeWeaponType
{
    Laser,
    Flame,
    MiniGun,
    ShotGun,
    Triple
}
