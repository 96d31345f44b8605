/*
 * Pools present airports in a static list that airplanes claim from, and calls planes for animals
 * waiting there. Appearing adds the airport to the pool and calls a plane; attaching an animal
 * schedules CallPlane in two to four seconds, which retries once through CallPlaneAgain and sends
 * the animals away if no plane comes. Landing plays the attach point's land clip, whose animation
 * event starts the passengers' clips and schedules TakeoffPlane after their length; AnimateTakeoff
 * plays the takeoff clip and queues LongCallPlane 60 to 90 seconds later. Disappearing stops all
 * of this and keeps the airport out of the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirportLogic : HouseLogic
{
	[SerializeField]
	private AnimationEventDispatcher planeAttachPoint;
	
	private Transform planeAttachPointTransform;
	private static List<AirportLogic> available;
	//prevent exploiting by spamming: add back animals to an aiport to always call a plane
	private float minDelayIfNoAnimal = 60f;
	private float maxDelayIfNoAnimal = 90f;
	private Animation attachPointAnimation;
	private AnimationClip landClip;
	private AnimationClip takeoffClip;
	
	private Airplane plane;
	private bool present;
	
	
	public event System.Action onDissappear;
	
	public event System.Action onPlaneLanded;
	
	public event System.Action<Airplane> onPlaneLeft;

	
	public override void Initialize(House house) 
	{
		base.Initialize(house);
		house.onAppear += OnAppear;
		house.onDissappear += OnDissappear;
		
		planeAttachPointTransform = planeAttachPoint.transform;
		attachPointAnimation = planeAttachPoint.animation;
		landClip = attachPointAnimation.GetClip("land");
		takeoffClip = attachPointAnimation.GetClip("takeoff");
		// Removes the first Renderer under the attach point so its marker does not draw in play.
		Object.Destroy(planeAttachPointTransform.GetComponentInChildren<Renderer>());
	}
	
	
	void Awake() 
	{
		// The list is static, so every airport shares it and only the first Awake creates it.
		if (available == null)
		{
			available = new List<AirportLogic>();
		}
	}
	
	
	public override void PrepareAsPrefab()
	{
		base.PrepareAsPrefab();
		// Land and takeoff are driven by animation events, so the clip must run even when
		// offscreen.
		planeAttachPoint.animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}
	
	
	void OnDrawGizmos()
	{
		if (planeAttachPoint != null)
		{
			planeAttachPointTransform = planeAttachPoint.transform;	
			Debug.DrawLine(planeAttachPointTransform.position, planeAttachPointTransform.position + planeAttachPointTransform.forward, Color.white, 0f, true);
		}
	}
	
	
	/// <summary>
	/// Left empty: passengers' clips start only through base.StartAnimating once the land event
	/// fires.
	/// </summary>
	protected override void StartAnimating(AnimalAttachPoint point, WrapMode wrapMode)
	{
		
	}
	
	
	public void OnAppear(House.AppearanceEvent e) 
	{
		switch (e) {
		case House.AppearanceEvent.TransitionEnd:
		case House.AppearanceEvent.Immediate:
			present = true;
			available.Add(this);
			CallPlane();
			break;
		}
	}
	
	
	public override void AttachAnimal(InHouseAnimalBehaviour animal)
	{
		base.AttachAnimal(animal);
		if (GetNumAttachedAnimals() == 1)
		{
			RewindAnimations();
		}
		animal.GetAnimal().GetAnimator().Play(GameAnimalAnimator.AnimationType.IdleSit);
		// Calls only while no plane is assigned and no call is pending, and drops a queued
		// LongCallPlane so a seated animal waits seconds rather than a minute. The int overload of
		// Random.Range gives 2, 3 or 4.
		if (GetNumAttachedAnimals() > 0 && plane == null && !IsInvoking("CallPlane") && !IsInvoking("CallPlaneAgain"))
		{
			CancelInvoke("LongCallPlane");
			Invoke("CallPlane", Random.Range(2, 5));
		}
	}
	
	
	void CallPlane()
	{
		plane = Airplane.TryClaim();
		if (plane != null)
		{
			plane.LandAt(this);
		}
		else
		{
			Invoke("CallPlaneAgain", Random.Range(2, 5));
		}
	}

	

	void LongCallPlane()
	{
		CallPlane();
	}

	
	void CallPlaneAgain()
	{
		plane = Airplane.TryClaim();
		if (plane != null)
		{
			plane.LandAt(this);
		}
		else
		{
			// A second failed claim sends the animals off instead of retrying again.
			DetachAllAnimals(false);
		}
	}
	


	public void OnDissappear(House.AppearanceEvent e) 
	{
		switch (e) {
		case House.AppearanceEvent.TransitionStart:
		case House.AppearanceEvent.Immediate:
			attachPointAnimation.Stop();
			// present is cleared before Release, so Release does not put the airport back in the
			// pool.
			present = false;
			available.Remove(this);
			planeAttachPoint.onAnimationEvent -= OnAnimationEvent;
			CancelInvoke();
			Release();
			if (onDissappear != null)
			{
				onDissappear();
			}
			break;
		}
	}
	
	
	void Update()
	{
	}
	

	public void AttachAndAnimateLanding(Airplane _plane)
	{
		plane = _plane;
		attachPointAnimation.Play(landClip.name, PlayMode.StopAll);	
		// Rewind restarts the land clip from time zero even if it was already playing.
		attachPointAnimation.Rewind();
		plane.AttachToParent(planeAttachPointTransform);
		planeAttachPoint.onAnimationEvent += OnAnimationEvent;
	}
	
	
	public void AnimateTakeoff()
	{
		planeAttachPoint.onAnimationEvent += OnAnimationEvent;
		attachPointAnimation.Play(takeoffClip.name, PlayMode.StopAll);
		plane = null;
		Invoke("LongCallPlane", Random.Range(minDelayIfNoAnimal, maxDelayIfNoAnimal));
	}
	
	
	void OnAnimationEvent(AnimationEvent e)
	{
		if (e.objectReferenceParameter == landClip)
		{
			if (onPlaneLanded != null)
			{
				onPlaneLanded();
			}
			AnimalAttachPoint[] points = GetAttachPoints();
			float animationTime = 0f;
			foreach (AnimalAttachPoint point in points)
			{
				// animationTime keeps the last point's clip length; with no points, takeoff
				// follows at once.
				animationTime = point.animation.clip.length;
				base.StartAnimating(point, WrapMode.ClampForever);
			}
			Invoke("TakeoffPlane", animationTime);
		}
		else if (e.objectReferenceParameter == takeoffClip)
		{
			Airplane currentPlane = plane;
			plane = null;
			if (onPlaneLeft != null)
			{
				onPlaneLeft(currentPlane);
			}
		}
		// Each subscription serves one event.
		planeAttachPoint.onAnimationEvent -= OnAnimationEvent;
	}
	
	
	void RewindAnimations()
	{
		AnimalAttachPoint[] points = GetAttachPoints();
		foreach (AnimalAttachPoint point in points)
		{
			point.animation.Play();
			point.animation.Rewind();
			point.animation.Sample();
			point.animation.Stop();
		}
	}
	
	
	void TakeoffPlane()
	{
		RewindAnimations();
		DetachAllAnimals(true);
		plane.Takeoff();
	}
	

	/// <summary>
	/// Returns the airport to the pool, once, while it is still present. Takeoff has already
	/// cleared plane when the leaving plane calls this.
	/// </summary>
	public void Release() 
	{
		plane = null;
		if (present && !available.Contains(this))
		{
			available.Add(this);
		}
	}
	
	
	public static AirportLogic TryClaim(Airplane _plane)
	{
		if (available.Count == 0)
		{
			return null;
		}
		int index = Mathf2.BetterRandomInt(0, available.Count - 1);
        AirportLogic result = available[index];
        available.RemoveAt(index);
		result.plane = _plane;
		return result;
	}
	
	public static int GetAvailableAmount()
	{
		return available.Count;
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
		available.Remove(this);
	}
}
