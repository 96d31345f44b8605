/*
 * Keeps one placement emitter per PaintingColor in a static lookup filled in Awake. A later
 * emitter with the same color replaces the earlier one. The static EmitAbove looks up the emitter
 * for the color; a color with no entry throws KeyNotFoundException. The instance method moves the
 * emitter onto the cell and plays the burst and a pooled sound. It then schedules Complete after
 * 0.25 s to hand the matching parameter to its callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlacementParticles : MonoBehaviour
{
	[SerializeField]
	private PaintingColor paintingColor;
		
	private static Dictionary<PaintingColor, PlacementParticles> lookup;
	
	private Transform ownTransform;
	[SerializeField]
	private ParticleSystem particleSystem;
	private Queue<object> completeParams;
	private Queue<System.Action<object>> callbacks;
	[SerializeField]
	private AudioPool audioPool;
	[SerializeField]
	private AudioClip particleSound;
	
	void Awake()
	{
		ownTransform  = transform;
		
		if (lookup == null)
		{
			lookup = new Dictionary<PaintingColor, PlacementParticles>();
		}
		
		lookup[paintingColor] = this;
		
		completeParams = new Queue<object>();
		callbacks = new Queue<System.Action<object>>();
	}
	
	void Start()
	{
		particleSystem.loop = false;
		particleSystem.Stop();
		particleSystem.Clear();
	}
	
	void Update()
	{
		
	}
	
	void OnDrawGizmos()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		float w = 0.5f;
		float v = 1f;
		Gizmos.DrawWireCube(new Vector3(w, v, w), new Vector3(v, v * 2, v));
	}
	
	private void EmitAbove(MapCell cell, System.Action<object> callback, object completeParam)
	{
		ownTransform.position = cell.position;
		ownTransform.rotation = cell.rotation;
		
		// Cancels the difference between the cell's z rotation and the camera angle. For example,
		// a cell at 90° and a camera at 30° give a start rotation of -60°, about -1.047 rad.
		float particleRot = ownTransform.rotation.eulerAngles.z - GameCameraRig.GetInstance().GetZAngle();
		particleSystem.startRotation = -particleRot * Mathf.Deg2Rad;
		
		
		particleSystem.loop = false;
		particleSystem.Pause();
		particleSystem.time = 0;
		
		if (!particleSystem.isPlaying)
		{
			
		particleSystem.Play();
		}
		
		// Parameters and callbacks are queued in pairs, so each Complete takes the oldest matching
		// pair.
		completeParams.Enqueue(completeParam);
		callbacks.Enqueue(callback);
		Invoke("Complete", 0.25f);
		
		// If the pool returns no source, the sound is skipped.
		AudioSource source = audioPool.GetSource(particleSound);
		if (source != null)
		{
			source.Play();
		}
	}
	
	private void Complete()
	{
		if (callbacks.Count > 0)
		{
			System.Action<object> callback = callbacks.Dequeue();
			object completeParam = completeParams.Dequeue();
			callback(completeParam);
		}
	}
	
	public static void EmitAbove(PaintingColor color, MapCell cell, System.Action<object> callback, object completeParam)
	{
		lookup[color].EmitAbove(cell, callback, completeParam);
	}
}
