/*
 * Plays a one-off particle burst and sound over a newly shown house, then runs the caller's
 * callback two seconds later. One shared instance is registered in Awake. Each ShowAt call queues
 * its callback and schedules one Complete, so callbacks run in the order they were queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewBuildingEffect : MonoBehaviour
{
	private static NewBuildingEffect instance;
	
	private Transform ownTransform;
	[SerializeField]
	private ParticleSystem particleSystem;
	private Queue<System.Action> callbacks;
	[SerializeField]
	private AudioSource newBuildingParticleSound;
		
	void Awake()
	{
		instance = this;
		ownTransform  = transform;
		
		callbacks = new Queue<System.Action>();
	}
	
	void Start()
	{
		particleSystem.loop = false;
	}
	
	void Update()
	{
		
	}
			
	public void ShowAt(House house, System.Action callback)
	{
		MapCell cell = house.GetCurrentCell();
		MapCell rightCell = house.GetCurrentCell().topRightCell;
		
		Vector3 pos;
		Vector3 normal;
		
		if (rightCell != null)
		{
			// Centres the burst between the cell and its top-right neighbour and averages their
			// normals; without a neighbour, the cell alone is used.
			pos = cell.center + (rightCell.center - cell.center) / 2f;
			normal = (cell.up + rightCell.up) / 2f;
		}
		else
		{
			pos = cell.center;
			normal = cell.up;
		}
		
		// Raised along the normal by the house's transitionDepth.
		ownTransform.position = pos + normal * house.transitionDepth;
		ownTransform.up = normal;
		
		callbacks.Enqueue(callback);		
		// Pausing and rewinding to time 0 restarts the burst from the beginning, even if it is
		// still playing.
		particleSystem.Pause();
		particleSystem.time = 0;
		particleSystem.Play();
		newBuildingParticleSound.Play();
		Invoke("Complete", 2f);
	}
	
	private void Complete()
	{
		// Only the last pending burst stops the system, so a burst restarted since runs its full time.
		if (callbacks.Count == 1)
			particleSystem.Stop();
		System.Action callback = callbacks.Dequeue();
		callback();
	}
	
	public static NewBuildingEffect GetInstance()
	{
		return instance;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.zero, new Vector3(1, 0, 1));
	}
}
