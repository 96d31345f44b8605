/*
 * Calls a bus when animals sit at the stop, keeps one bus waiting while seat animations run, then
 * sends it off. Attaching an animal schedules CallBus in two to five seconds unless a bus is
 * present, called or pending; CallBus retries once after four to five seconds through
 * CallBusAgain, and the animals are detached if no bus is found or AppearAt refuses. NotifyArrived
 * schedules BusLeave after the seat clip's length.
 */
using UnityEngine;

public class BusStopLogic : HouseLogic 
{
	private bool present;
	private Bus presentBus;
	// A called bus is on its way, so animals that come before it arrives call no other.
	private bool busCalled;
	private float animationLength;


	public override void Initialize(House house) 
	{
		base.Initialize(house);
		house.onDissappear += OnDissappear;
	}
	
	
	public override void AttachAnimal(InHouseAnimalBehaviour animal)
	{
		base.AttachAnimal(animal);
		// The first seat's clip length sets how long an arrived bus waits.
		animationLength = GetAttachPoints()[0].animation.clip.length;
		if (GetNumAttachedAnimals() == 1)
		{
			RewindAnimations();
		}
		animal.GetAnimal().GetAnimator().Play(GameAnimalAnimator.AnimationType.IdleSit);
		if (presentBus == null && !busCalled && !IsInvoking("CallBus") && !IsInvoking("CallBusAgain"))
		{
			Invoke("CallBus", Random.Range(2f, 5f));
		}
	}
	
	
	protected override void StartAnimating(AnimalAttachPoint point, WrapMode wrapMode)
	{
	}
	
	
	void CallBus()
	{
		Bus bus = Bus.GetAvailable();
		if (bus != null)
		{
			if (!bus.AppearAt(this))
			{
				DetachAllAnimals(false);
			}
			else
			{
				busCalled = true;
			}
		}
		else
		{
			Invoke("CallBusAgain", Random.Range(4f, 5f));
		}
	}

	
	void CallBusAgain()
	{
		Bus bus = Bus.GetAvailable();
		if (bus != null)
		{
			if (!bus.AppearAt(this))
			{
				DetachAllAnimals(false);
			}
			else
			{
				busCalled = true;
			}
		}
		else
		{
			DetachAllAnimals (false);
		}
	}


	public void NotifyArrived(Bus bus)
	{
		busCalled = false;
		// One bus waits at a time; another that comes meanwhile drives on.
		if (presentBus != null)
		{
			bus.Leave();
			return;
		}
		presentBus = bus;
		House house = GetHouse();
		// buildingSubID picks the axis: 0 compares z, 1 compares x, and seats animate only when
		// the bus stops on the lower side of the cell centre; either way the bus waits
		// animationLength.
		if (house.buildingSubID == 0)
		{
			if (bus.transform.position.z < house.GetCurrentCell().center.z)
			{
				PlayAnimations();
			}
		}
		else if (house.buildingSubID == 1)
		{
			if (bus.transform.position.x < house.GetCurrentCell().center.x)
			{
				PlayAnimations();
			}
		}
		Invoke("BusLeave", animationLength);
	}
	

	void BusLeave()
	{
		// Animals are detached before the seats rewind to their first frame.
		DetachAllAnimals(true);
		RewindAnimations();
		presentBus.Leave();
		presentBus = null;
	}
	
	
	float PlayAnimations()
	{
		AnimalAttachPoint[] points = GetAttachPoints();
		float animationTime = 0f;
		foreach (AnimalAttachPoint point in points)
		{
			animationTime = point.animation.clip.length;
			base.StartAnimating(point, WrapMode.ClampForever);
		}
		return animationTime;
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
	


	public void OnDissappear(House.AppearanceEvent e) 
	{
		switch (e) {
		case House.AppearanceEvent.TransitionStart:
		case House.AppearanceEvent.Immediate:
			present = false;
			// Drops pending calls and bus state so a later appearance starts with no call pending.
			CancelInvoke();
			presentBus = null;
			busCalled = false;
			break;
		}
	}
}
