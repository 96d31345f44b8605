using UnityEngine;

/// <summary>
/// The behaviour of a kind of building, on its house prefab. The pool prepares the prefab once
/// before copying it; each copy is initialized with its house. A building that takes animals seats
/// them on its attach points.
/// </summary>
public class HouseLogic : MonoBehaviour
{
	private House house;
	private AnimalAttachPoint[] attachPoints;

	public virtual void Initialize(House house)
	{
		this.house = house;
		attachPoints = GetComponentsInChildren<AnimalAttachPoint>(true);
	}

	/// <summary>
	/// Runs on the prefab before the pool copies it, so the copies carry what it sets up.
	/// </summary>
	public virtual void PrepareAsPrefab()
	{
	}

	public House GetHouse()
	{
		return house;
	}

	public MapCell GetCurrentCell()
	{
		return house.GetCurrentCell();
	}

	public AnimalAttachPoint[] GetAttachPoints()
	{
		return attachPoints;
	}

	public int GetNumAttachedAnimals()
	{
		int count = 0;
		foreach (AnimalAttachPoint point in attachPoints)
		{
			if (point.animal != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Seats the animal on the first free attach point and starts that point's animation; with no
	/// free point the animal walks out again.
	/// </summary>
	public virtual void AttachAnimal(InHouseAnimalBehaviour animal)
	{
		foreach (AnimalAttachPoint point in attachPoints)
		{
			if (point.animal == null)
			{
				point.animal = animal.GetAnimal();
				Transform animalTransform = point.animal.GetTransform();
				animalTransform.parent = point.GetTransform();
				animalTransform.localPosition = Vector3.zero;
				animalTransform.localRotation = Quaternion.identity;
				StartAnimating(point, WrapMode.Once);
				return;
			}
		}
		animal.ExitBuilding(false);
	}

	protected virtual void StartAnimating(AnimalAttachPoint point, WrapMode wrapMode)
	{
		point.animation[point.animation.clip.name].wrapMode = wrapMode;
		point.animation.Play();
	}

	/// <summary>
	/// hide: the animals went away with the building's ride; else they walk out.
	/// </summary>
	public void DetachAllAnimals(bool hide)
	{
		foreach (AnimalAttachPoint point in attachPoints)
		{
			if (point.animal != null)
			{
				GameAnimal animal = point.animal;
				point.animal = null;
				point.animation.Stop();
				animal.GetComponent<InHouseAnimalBehaviour>().ExitBuilding(hide);
			}
		}
	}

	protected virtual void OnDestroy()
	{
	}
}
