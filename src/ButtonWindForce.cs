/*
 * Simulates wind on hanging buttons by pushing every registered rigidbody sideways with a shared
 * force that drifts toward a randomly chosen target. The static doWindUpdate flag lets only the
 * first Update in a frame apply the push, and LateUpdate rearms it. Buttons are kinematic after
 * Hangup and fall after Release. They can also be put into a sway that eases out and is exempt
 * from wind until StopInfiniteSway.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonWindForce : MonoBehaviour 
{
	public enum HangSide { Left, Right };
	
	public float maxForce = 0.25f;
	public float maxHitForce = 22.0f;
	public float forceChangeTimeMultiplier = 1.0f;
	public float maxDrag = 2.0f;
	public float minDrag = 0.5f;
	public float chanceOfWind = 0.1f;
	
	[SerializeField]
	private HangSide hangSide = HangSide.Left;
	
	private float time = 0;
	private float force = 0;
	private static List<ButtonWindForce> instances;
	private static float targetForce = 0;
	private float origDrag;
	private bool swayingUntilClicked = false;

	// Use this for initialization
	void Awake ()
	{
		if(instances == null) 
			instances = new List<ButtonWindForce>();
		
		instances.Add(this);
	}
	
	void Start() 
	{
		// Mass, not drag, gets the random value between minDrag and maxDrag.
		rigidbody.mass = Random.Range(minDrag, maxDrag);
	}
	
	public void Hangup() 
	{
		rigidbody.isKinematic = true;
		
		if(hangSide == HangSide.Right) 
			transform.rotation = Quaternion.Euler(0, 0, 135);
		else 
			transform.rotation = Quaternion.Euler(0, 0, -135);
	}
	
	public void Release() 
	{
		rigidbody.isKinematic = false;
	}
	
	public void StartInifiteSway() 
	{
		swayingUntilClicked = true;
		
		LeanTweenParams msg = new LeanTweenParams();
		msg.easeType = LeanTweenType.easeOutCubic;
		
		rigidbody.useGravity = false;
		
		origDrag = rigidbody.drag;
		
		LeanTween.value(gameObject, OnTweenUpdate, 0, 1, 2.0f, msg.ToHash());
	}
	
	public void StopInfiniteSway() 
	{
		if(swayingUntilClicked) 
		{
			LeanTween.cancel(gameObject);
		
			swayingUntilClicked = false;
			rigidbody.drag = origDrag;
		}
	}
	
	private void OnTweenUpdate(float val)
	{
		rigidbody.useGravity = true;
		
		rigidbody.drag = (1.0f - val) * origDrag;
		// At val 0.5, drag is half of origDrag and angular velocity is scaled by 0.5125 on each
		// update. At val 1, drag is zero and the scale is 0.025.
		rigidbody.angularVelocity = (0.025f + (1.0f - val) * (1.0f - 0.025f)) * rigidbody.angularVelocity;
	}
	
	public void Hit() 
	{
		float force;
		// Pushes the button further in the direction it is already moving along x.
		if(rigidbody.velocity.x > 0) 
			force = maxHitForce;
		else 
			force = -maxHitForce;
	
		rigidbody.AddForce(new Vector3(force, 0, 0), ForceMode.Force);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(doWindUpdate) 
		{
			doWindUpdate = false;
			
			time += Time.deltaTime * forceChangeTimeMultiplier;
			
			force = LeanTween.easeInOutCubic(force, targetForce, time);
			time = Mathf.Clamp(time, 0, 1);
			
			// Once time reaches 1, a new random target is picked with probability chanceOfWind;
			// otherwise the wind calms to 0.
			if(time == 1) 
			{
				if(Random.Range(0.0f, 1.0f) < chanceOfWind)
					targetForce = Random.Range(-maxForce, maxForce);
				else 
					targetForce = 0;
				
				time = 0;
			}
			
			foreach(ButtonWindForce instance in instances) 
			{
				if(!instance.swayingUntilClicked) 
					instance.rigidbody.AddForce(new Vector3(force, 0, 0), ForceMode.Force);
			}
		}
	}
	private static bool doWindUpdate = true;
	
	private void LateUpdate() 
	{
		doWindUpdate = true;
	}
	
	void OnDestroy() 
	{
		instances.Remove(this);
	}
}
