/*
 * Serializable weapon stat records. A shared base holds sprites, size, damage, mass, cooldown and
 * aim range, and ranged and melee subclasses add their own type field; the ranged one also adds
 * projectile and ammo values. Each subclass has a copy constructor that builds a new object from
 * another's values. Sprites are references, so a copy shares them with its source.
 */
using UnityEngine;

[System.Serializable]
public class WeaponData
{
    public string name;
    public Sprite gameSprite;
    public Sprite uiSprite;

    public int damage;
    public int mass;

    public Vector2 gameSize;
    public float coolDown;
    public float aimRange;
    /// <summary>
    /// This field and coolDownFinish are runtime state that every constructor sets to 0, copy
    /// constructors included.
    /// </summary>
    public float remainingCoolDown;
    public float coolDownFinish;

    public WeaponData(string name, Sprite gameSprite, Sprite uiSprite, Vector2 gameSize,int damage,int mass,float coolDown,float aimRange)
    {
        this.name = name;
        this.gameSprite = gameSprite;
        this.uiSprite = uiSprite;
        this.damage = damage;
        this.mass = mass;
        this.coolDown = coolDown;
        this.gameSize = gameSize;
        this.aimRange = aimRange;
        remainingCoolDown = 0;
        coolDownFinish = 0;
    }
}

[System.Serializable]
public class RangeWeaponData : WeaponData
{
    public RangeWeaponType type;
    public float speed;
    public float range;
    public int ammo;
    public int collectAmount;
    public float minDamageRange;
    public int minDamagePergentage;
    public float speedMultiplierOnFire;

    public RangeWeaponData(string name, RangeWeaponType type, Sprite gameSprite, Sprite uiSprite, Vector2 gameSize,int damage, int mass, float speed, float range, int ammo, int collectAmount, float coolDown,float minDamageRange,int minDamagePergentage,float speedMultiplierOnFire,float aimRange) : base(name, gameSprite, uiSprite, gameSize,damage, mass, coolDown,aimRange)
    {
        this.type = type;
        this.speed = speed;
        this.range = range;
        this.ammo = ammo;
        this.collectAmount = collectAmount;
        this.minDamageRange = minDamageRange;
        this.minDamagePergentage = minDamagePergentage;
        this.speedMultiplierOnFire = speedMultiplierOnFire;
        this.aimRange = aimRange;
    }

    /// <summary>
    /// Copies every stat, but the cooldown state is not carried over, because the base constructor
    /// resets it to 0.
    /// </summary>
    public RangeWeaponData(RangeWeaponData other) : base(other.name, other.gameSprite, other.uiSprite, other.gameSize, other.damage, other.mass, other.coolDown,other.aimRange)
    {
        type = other.type;
        speed = other.speed;
        range = other.range;
        ammo = other.ammo;
        collectAmount = other.collectAmount;
        minDamageRange = other.minDamageRange;
        minDamagePergentage = other.minDamagePergentage;
        speedMultiplierOnFire = other.speedMultiplierOnFire;
        aimRange = other.aimRange;
    }
}

[System.Serializable]
public class MeleeWeaponData : WeaponData
{
    public MeleeWeaponType type;

    public MeleeWeaponData(string name, MeleeWeaponType type, Sprite gameSprite, Sprite uiSprite, Vector2 gameSize, int damage, int mass, float coolDown,float aimRange) : base(name, gameSprite, uiSprite, gameSize, damage, mass, coolDown,aimRange)
    {
        this.type = type;
    }

    /// <summary>
    /// As with the ranged copy, the new object starts with zero cooldown state, whatever the
    /// source's state was.
    /// </summary>
    public MeleeWeaponData(MeleeWeaponData other) : base(other.name, other.gameSprite, other.uiSprite, other.gameSize, other.damage, other.mass, other.coolDown,other.aimRange)
    {
        type = other.type;
    }
}
