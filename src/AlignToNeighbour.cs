/*
 * Stacks an object under a neighbour by setting its y so the top of its own bounds meets the
 * bottom of the neighbour's bounds, then raises OnChange with its bounds so a chain of these
 * components can follow each other. Start subscribes to the neighbour and aligns once, and
 * SetBounds realigns or, with no neighbour, only broadcasts.
 */
using UnityEngine;
using System;

public class AlignToNeighbour : MonoBehaviour
{
	[SerializeField]
	Bounds bounds;

	[SerializeField]
	AlignToNeighbour neighbour;

	bool started = false;

	public event Action<Bounds> OnChange;

	void Start()
	{
		started = true;
		
		if (neighbour != null)
		{
			neighbour.OnChange += OnNeighbourChanged;
			OnNeighbourChanged(neighbour.GetBounds());
		}
	}

	public AlignToNeighbour GetNeighbour()
	{
		return neighbour;
	}

	void OnNeighbourChanged(Bounds newBounds)
	{
		Vector3 pos = transform.position;
		// Neighbour bottom is its y + center − extents and own top is pos.y + center + extents, so
		// setting them equal gives this; e.g. neighbour y 10, center 0, extents 2 and own extents
		// 1 give y 7.
		pos.y = neighbour.transform.position.y - newBounds.extents.y + newBounds.center.y - bounds.extents.y - bounds.center.y;
		transform.position = pos;
		
		if (OnChange != null)
			OnChange(bounds);
	}
	
	public Bounds GetBounds()
	{
		return bounds;
	}
	
	public void SetBounds(Bounds _bounds)
	{
		bounds = _bounds;
		
		if (neighbour != null)
		{
			OnNeighbourChanged(neighbour.GetBounds());
		}
		else if (OnChange != null)
		{
			OnChange(bounds);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(bounds.center, bounds.size);
	}
	
	void OnDestroy()
	{
		// Unsubscribing stops the neighbour from calling back into a destroyed object.
		if (neighbour != null)
			neighbour.OnChange -= OnNeighbourChanged;
	}
	
}
