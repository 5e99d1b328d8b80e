/*
 * A project asset, created from the SkinSystem/SkinStore menu, that holds the skins' settings in
 * list order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SkinSystem/SkinStore", fileName = "SkinStore")]
public class SkinStore : ScriptableObject
{
    public List<SkinSettings> skins = new List<SkinSettings>();
}
