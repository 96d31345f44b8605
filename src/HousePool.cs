using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out a house for any building type and sub ID, None (grass and beach) included. Each
/// prefab is copied as often as needed; a house that has gone (inactive) is handed out again. A sub
/// ID without a prefab of its own gets the type's sub ID 0.
/// </summary>
public class HousePool : MonoBehaviour
{
	private static HousePool instance;

	[SerializeField]
	private House[] prefabs;

	private Dictionary<int, House> prefabLookup = new Dictionary<int, House>();
	private Dictionary<House, List<House>> houses = new Dictionary<House, List<House>>();

	public static HousePool GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;

		foreach (House prefab in prefabs)
		{
			prefabLookup[Key(prefab.buildingType, prefab.buildingSubID)] = prefab;
			houses[prefab] = new List<House>();

			HouseLogic logic = prefab.GetComponent<HouseLogic>();
			if (logic != null)
			{
				logic.PrepareAsPrefab();
			}
		}
	}

	static int Key(BuildingType type, int subID)
	{
		return (int)type << 8 | subID;
	}

	public void GetHouse(out House house, BuildingType type, int subID)
	{
		House prefab;
		if (!prefabLookup.TryGetValue(Key(type, subID), out prefab))
		{
			prefab = prefabLookup[Key(type, 0)];
		}

		List<House> copies = houses[prefab];
		foreach (House copy in copies)
		{
			if (!copy.gameObject.activeSelf)
			{
				house = copy;
				return;
			}
		}

		house = (House)Instantiate(prefab);
		house.name = prefab.name;
		house.transform.parent = transform;
		copies.Add(house);
	}

	void OnDestroy()
	{
		instance = null;
	}
}
