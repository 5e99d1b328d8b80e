/*
 * Builds pools of map objects, boxes and idle weapons once in Start and lays them out for each
 * round. Every pooled object starts parked at initialPosition, far outside the play area, and
 * sitting at that position is what marks it as free. CreateMap parks everything, resets the
 * related pools, then places each group at random spots that do not overlap chosen physics layers,
 * and calls back when done. During play the Return methods either place a picked-up item again or
 * park it, depending on the game mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapGenerator : MonoBehaviour
{
    private static MapGenerator instance;
    public SpriteRenderer mapGround;
    public Transform RangeWeaponContainer;
    public Transform MeleeWeaponContainer;
    public Transform BoxContainer;
    /// <summary>
    /// Map definitions. Index 0 is the fallback when no entry matches a requested map type.
    /// </summary>
    public List<MapData> MapData = new List<MapData>();

    /// <summary>
    /// Each key is the map type name followed by the prefab's ObjectName; for example, a Classic
    /// entry named Rock gives "ClassicRock".
    /// </summary>
    private Dictionary<string, List<Transform>> MapObjectsList;
    private List<Transform> boxList;
    /// <summary>
    /// Holds melee and range idle weapons together; ResetRangeWeaponsData tells them apart by
    /// component.
    /// </summary>
    private List<Transform> idleWeaponList;

    public Transform ammoBoxPrefab;
    public Transform healthBoxPrefab;
    public IdleMeleeWeapon idleMeleeWeaponPrefab;
    public IdleRangeWeapon idleRangeWeaponPrefab;
    /// <summary>
    /// Set to (-200, -200) in Start. It is the parking spot for unused objects, and LocateAnObject
    /// compares against it exactly.
    /// </summary>
    private Vector2 initialPosition;

    public static MapGenerator Instance { get { return instance; } }

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    // Use this for initialization
    private void Start()
    {
        initialPosition = Vector2.one * -200;

        MapObjectsList = new Dictionary<string, List<Transform>>();

        boxList = new List<Transform>();
        idleWeaponList = new List<Transform>();

        foreach (MapData data in MapData)
        {
            // Only Classic maps and the map named after the current event are pooled, so this
            // relies on ClownEvents having set CurrentEvent in its Awake.
            if (!data.MapType.ToString().Equals(ClownEvents.Instance.CurrentEvent.EventName) && !data.MapType.ToString().Equals("Classic"))
                continue;

            foreach (MapPrefabs pref in data.MapObjects)
            {
                var objectKey = data.MapType.ToString() + pref.ObjectName;

                //Create an gameObject to hold objects which are in same type
                GameObject tempObj = new GameObject(objectKey);
                tempObj.transform.parent = transform;

                //Create an list for containing them with unique Key, add an spawn position (away from camera range so player can't see spawning objects
                if (!MapObjectsList.ContainsKey(objectKey))
                    MapObjectsList.Add(objectKey, new List<Transform>());

                foreach (PrefabData prefData in pref.PrefabData)
                {
                    //For every object in the prefab, add them to the list. 
                    for (int i = 0; i < prefData.ObjectCount; i++)
                    {
                        Transform temp = Instantiate(prefData.MapObject, initialPosition, Quaternion.identity, tempObj.transform);
                        // When alternative sprites are given, each copy gets one at random, so
                        // copies of one prefab can look different.
                        if (prefData.MultipleVisuals.Length > 0)
                            temp.GetComponent<SpriteRenderer>().sprite = prefData.MultipleVisuals[Random.Range(0, prefData.MultipleVisuals.Length)];
                        MapObjectsList[objectKey].Add(temp);

                    }
                }
            }
        }
        for (int i = 0; i < Values.Instance.HealthBoxCount; i++)
            boxList.Add(Instantiate(healthBoxPrefab, initialPosition, Quaternion.identity, BoxContainer));
        for (int i = 0; i < Values.Instance.AmmoBoxCount; i++)
            boxList.Add(Instantiate(ammoBoxPrefab, initialPosition, Quaternion.identity, BoxContainer));

        // Random.Range with int bounds excludes the upper bound, so melee indices run from 1 to
        // num - 1 and index 0 is never chosen.
        int num = System.Enum.GetNames(typeof(MeleeWeaponType)).Length;

        for (int i = 0; i < Values.Instance.MeleeWeaponCount; i++)
        {
            IdleMeleeWeapon temp = Instantiate(idleMeleeWeaponPrefab, initialPosition, Quaternion.identity, MeleeWeaponContainer);
            idleWeaponList.Add(temp.transform);
            temp.SetData(GameManager.Instance.MeleeWeapons[Random.Range(1, num)]);
        }

        for (int i = 0; i < Values.Instance.LaserCount; i++)
        {
            IdleRangeWeapon temp = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(temp.transform);
            temp.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Laser));
        }

        for (int i = 0; i < Values.Instance.FlameCount; i++)
        {
            IdleRangeWeapon temp = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(temp.transform);
            temp.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Flame));
        }

        for (int i = 0; i < Values.Instance.MiniGunCount; i++)
        {
            IdleRangeWeapon temp = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(temp.transform);
            temp.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.MiniGun));
        }

        for (int i = 0; i < Values.Instance.ShotGunCount; i++)
        {
            IdleRangeWeapon temp = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(temp.transform);
            temp.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.ShotGun));
        }

        for (int i = 0; i < Values.Instance.TripleCount; i++)
        {
            IdleRangeWeapon temp = Instantiate(idleRangeWeaponPrefab, initialPosition, Quaternion.identity, RangeWeaponContainer);
            idleWeaponList.Add(temp.transform);
            temp.SetData(GameManager.Instance.GetRangeWeapon(RangeWeaponType.Triple));
        }

        // On an event run with earlier play time, the ground shows the event's map right away.
        // GetMapType falls back to Classic, and MapData[0] is used when no entry has the resulting
        // type.
        if (GameManager.Instance.isEventPlayActive && ScoreManager.TotalPlayTime > 0)
        {
            MapType mapType = GetMapType(ClownEvents.Instance.CurrentEvent.EventName);
            MapData currentMap = MapData[0];
            foreach (var map in MapData)
            {
                if (map.MapType == mapType)
                {
                    currentMap = map;
                    break;
                }
            }
            mapGround.sprite = currentMap.MapBackground;
        }
    }

    public void CreateMap(MapType mapType, System.Action OnComplete)
    {
        StartCoroutine(CreateMapRoutine(mapType, OnComplete));
    }

    /// <summary>
    /// Expects MapObjectsList to hold keys for this map type, which Start creates only for Classic
    /// and for the current event's map.
    /// </summary>
    private IEnumerator CreateMapRoutine(MapType mapType, System.Action OnComplete)
    {
        //Check current list, get them back from the mother's field
        foreach (var item in MapObjectsList.Values)
            ResetPositions(item);

        ResetPositions(boxList);
        ResetPositions(idleWeaponList);
        DeathIconPool.Instance.ResetIcons();
        
        // Restores every idle range weapon's data from GameManager before the weapons are placed
        // again.
        ResetRangeWeaponsData();
        PowerUpPool.Instance.ResetPool();

        MapData data = MapData[0];

        foreach (var mapData in MapData)
        {
            if (mapData.MapType == mapType)
            {
                data = mapData;
                break;
            }
        }

        mapGround.sprite = data.MapBackground;

        foreach (MapPrefabs mp in data.MapObjects)
        {
            // Entries with DisableAutoLocate stay parked and can be placed later, for example
            // through LocateAnObject.
            if (!mp.DisableAutoLocate)
            {
                // The mask has one bit for each flag the entry sets, so only those layers count as
                // blocking; with Tree and Wall set it is (1 << Tree) | (1 << Wall). Count / 2
                // splits an odd list unevenly: 7 objects become [0, 3) and [3, 7).
                var tempTransform = MapObjectsList[data.MapType.ToString() + mp.ObjectName];
                // Each list is placed in two halves, each awaited before the next one starts.
                yield return StartCoroutine(LocateObjectsRoutine(tempTransform, 0, tempTransform.Count / 2, mp.Radius, (mp.Weapon ? 1 << GameLayers.Weapon.Value : 0) | (mp.Box ? 1 << GameLayers.Box.Value : 0) | (mp.Tree ? 1 << GameLayers.Tree.Value : 0) | (mp.Wall ? 1 << GameLayers.Wall.Value : 0)));
                yield return StartCoroutine(LocateObjectsRoutine(tempTransform, tempTransform.Count / 2, tempTransform.Count, mp.Radius, (mp.Weapon ? 1 << GameLayers.Weapon.Value : 0) | (mp.Box ? 1 << GameLayers.Box.Value : 0) | (mp.Tree ? 1 << GameLayers.Tree.Value : 0) | (mp.Wall ? 1 << GameLayers.Wall.Value : 0)));
            }
        }

        // Boxes keep a 4-unit clear radius from other boxes and from walls.
        yield return StartCoroutine(LocateObjectsRoutine(boxList, 0, boxList.Count / 2, 4f, 1 << GameLayers.Box.Value | 1 << GameLayers.Wall.Value));
        yield return StartCoroutine(LocateObjectsRoutine(boxList, boxList.Count / 2, boxList.Count, 4f, 1 << GameLayers.Box.Value | 1 << GameLayers.Wall.Value));

        // Weapons keep 3 units from boxes, other weapons and walls, and are placed after the
        // boxes.
        yield return StartCoroutine(LocateObjectsRoutine(idleWeaponList, 0, idleWeaponList.Count / 2, 3f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Wall.Value));
        yield return StartCoroutine(LocateObjectsRoutine(idleWeaponList, idleWeaponList.Count / 2, idleWeaponList.Count, 3f, 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Wall.Value));

        PowerUpPool.Instance.SpreadOnMap();
        
        // Runs only after every group is placed.
        if (OnComplete != null)
            OnComplete();
    }

    /// <summary>
    /// Places the list entries from start up to, but not including, end, each at a random point
    /// from GameManager.GetRandomPosition(8f). When the chosen point still overlaps the mask, i is
    /// decremented and the routine waits one frame. The same entry is then tried again with a new
    /// point on the next frame instead of being skipped.
    /// </summary>
    private IEnumerator LocateObjectsRoutine(List<Transform> list, int start, int end, float radius, int mask)
    {
        for (int i = start; i < end; i++)
        {
            var tempPos = GameManager.Instance.GetRandomPosition(8f);
            int count = 0;
            Collider2D col;
            do
            {
                count++;
                col = Physics2D.OverlapCircle(tempPos, radius, mask, 0f);
            } while (count < 20 && col != null);

            if (col == null)
            {
                list[i].position = tempPos;
                list[i].rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
            }
            else
            {
                i--;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Single-object version used when items come back during play. It tries again once per frame
    /// until it finds a point free of the mask, then places and rotates the object and ends.
    /// </summary>
    private IEnumerator LocateObjectRoutine(Transform trans, float radius, int mask)
    {
        while (true)
        {
            var tempPos = GameManager.Instance.GetRandomPosition(8f);
            int count = 0;
            Collider2D col;
            do
            {
                count++;
                col = Physics2D.OverlapCircle(tempPos, radius, mask, 0f);
            } while (count < 20 && col != null);

            if (col == null)
            {
                trans.position = tempPos;
                trans.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                break;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Parks the object back in its pool; the position alone marks it as free.
    /// </summary>
    public void ReturnObject(Transform obj)
    {
        obj.position = initialPosition;
    }

    /// <summary>
    /// In Classic mode the weapon gets fresh data for its type and reappears elsewhere, at least 6
    /// units from boxes and weapons. In other modes it is only parked.
    /// </summary>
    public void ReturnMeleeWeapon(IdleMeleeWeapon weapon)
    {
        if (GameManager.Instance.Mode == GameMode.Classic)
        {
            weapon.Data = GameManager.Instance.GetMeleeWeapon(weapon.Data.type);

            StartCoroutine(LocateObjectRoutine(weapon.transform, 6f, (1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value)));
        }
        else
        {
            weapon.transform.position = initialPosition;
        }
    }

    /// <summary>
    /// Follows the same rule as ReturnMeleeWeapon, for range weapons.
    /// </summary>
    public void ReturnRangeWeapon(IdleRangeWeapon weapon)
    {
        if (GameManager.Instance.Mode == GameMode.Classic)
        {
            weapon.Data = GameManager.Instance.GetRangeWeapon(weapon.Data.type);
            StartCoroutine(LocateObjectRoutine(weapon.transform, 6f, (1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value)));
        }
        else
        {
            weapon.transform.position = initialPosition;
        }
    }

    /// <summary>
    /// In Classic mode boxes respawn with a 5-unit clearance from boxes and weapons; otherwise they
    /// are parked.
    /// </summary>
    public void ReturnBox(Transform box)
    {
        if (GameManager.Instance.Mode == GameMode.Classic)
        {
            StartCoroutine(LocateObjectRoutine(box, 5f, (1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value)));
        }
        else
        {
            box.position = initialPosition;
        }
    }

    private void ResetPositions(List<Transform> list)
    {
        for (int i = 0, count = list.Count; i < count; i++)
        {
            list[i].position = initialPosition;
        }
    }

    private void ResetRangeWeaponsData()
    {
        // Melee weapons share this list but have no IdleRangeWeapon component, so they are
        // skipped.
        for (int i = 0; i < idleWeaponList.Count; i++)
        {
            IdleRangeWeapon weapon = idleWeaponList[i].GetComponent<IdleRangeWeapon>();
            if (weapon == null)
                continue;
            weapon.SetData(GameManager.Instance.GetRangeWeapon(weapon.Data.type));
        }
    }

    /// <summary>
    /// Moves the first parked object of the keyed list to pos with a random rotation. If the key is
    /// unknown or every object is in use, nothing moves.
    /// </summary>
    public void LocateAnObject(string prefabListName, Vector3 pos)
    {
        if (MapObjectsList.ContainsKey(prefabListName))
        {

            Transform temp = MapObjectsList[prefabListName].Where(g => g.position == (Vector3)initialPosition).FirstOrDefault();
            if (temp != null)
            {
                temp.position = pos;
                temp.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
            }
        }
    }

    /// <summary>
    /// Returns the entry whose MapType name equals the event name, or Classic if none does. Start
    /// links events to maps by the same name rule.
    /// </summary>
    public MapType GetMapType(string eventName)
    {
        foreach (MapData mapData in MapData)
        {
            if (mapData.MapType.ToString().Equals(eventName))
                return mapData.MapType;
        }

        return MapType.Classic;
    }

    /// <summary>
    /// Returns the local position of a random object in the keyed list, or Vector2.zero for an
    /// unknown key. With a nonzero radius, only objects whose GameMath.DistanceCalculate distance
    /// from the local origin is below radius are candidates. If none are, indexing the empty list
    /// throws, the exception is logged, and Vector2.zero is returned.
    /// </summary>
    public Vector2 GetRandomObjectPos(string prefabListName, int radius = 0)
    {
        Vector2 localPos = Vector2.zero;
        if (MapObjectsList.ContainsKey(prefabListName))
        {
            if (radius != 0)
            {
                try
                {
                    List<Transform> temp = new List<Transform>();
                    temp = MapObjectsList[prefabListName].Where(x => GameMath.DistanceCalculate(Vector2.zero, x.localPosition) < radius).ToList();
                    localPos = temp[Random.Range(0, temp.Count)].localPosition;
                }
                catch (System.Exception _exp)
                {
                    Debug.Log(_exp.Message);
                }


            }
            else
            {
                localPos = MapObjectsList[prefabListName][Random.Range(0, MapObjectsList[prefabListName].Count)].localPosition;
            }
        }

        return localPos;
    }
}
