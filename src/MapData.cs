using System;
using UnityEngine;

/// <summary>
/// One map: its ground sprite and the props MapGenerator pools and scatters on it.
/// </summary>
[Serializable]
public class MapData
{
    public MapType MapType;
    public MapPrefabs[] MapObjects = new MapPrefabs[0];
    public Sprite MapBackground;
}

/// <summary>
/// A group of props placed together. Radius is the clearance for each of the group's objects; the
/// flags pick the layers that placement keeps clear of.
/// </summary>
[Serializable]
public class MapPrefabs
{
    public string ObjectName;
    public PrefabData[] PrefabData = new PrefabData[0];
    public bool DisableAutoLocate;
    public float Radius;
    public bool Weapon;
    public bool Box;
    public bool Tree;
    public bool Wall;
}

[Serializable]
public class PrefabData
{
    public Transform MapObject;
    public int ObjectCount;
    public Sprite[] MultipleVisuals = new Sprite[0];
}
