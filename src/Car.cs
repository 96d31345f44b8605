/*
 * Moves the object around a unit circle centred on its starting local position while it spins,
 * after giving it a random start yaw and a small random texture offset.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
	private Vector3 origPosition;
    private Transform ownTransform;
    void Awake()
    {
        ownTransform = transform;
    }
	void Start()
	{
		origPosition = ownTransform.localPosition;
		ownTransform.Rotate(0, Random.Range(0f,360f),0);
		
		// Reading material gives this renderer its own copy, so the offset changes only this car.
		Material mat = GetComponentInChildren<MeshRenderer>().material;
		mat.mainTextureOffset += Random.insideUnitCircle * 0.01f;
		mat.name += mat.mainTextureOffset.x;
	}
	
	void Update()
	{
		// Time in seconds is used as the angle, so one lap takes about 6.28 seconds.
		float x = Mathf.Cos(Time.time);
		float z = Mathf.Sin(Time.time);
		
		ownTransform.localPosition = origPosition + new Vector3(x,0,z);
		ownTransform.Rotate(0,Time.deltaTime * 180, 0);
	}
}
