using UnityEngine;

/// <summary>
/// The behaviour of a kind of building, on its house prefab. The pool prepares the prefab once
/// before copying it; each copy is initialized with its house.
/// </summary>
public class HouseLogic : MonoBehaviour
{
	private House house;

	public virtual void Initialize(House house)
	{
		this.house = house;
	}

	/// <summary>
	/// Runs on the prefab before the pool copies it, so the copies carry what it sets up.
	/// </summary>
	public virtual void PrepareAsPrefab()
	{
	}

	protected virtual void OnDestroy()
	{
	}
}
