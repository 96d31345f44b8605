/*
 * Makes a cloud drift across a camera's orthographic view and wrap around to the opposite edge,
 * picking a new random scale and height each time it wraps. Start parents the cloud to the camera,
 * so all later positions are in camera-local space. It then works out the view's bounds, places
 * the cloud at a random x, and subscribes to the camera rig's angle changes. Update moves the
 * cloud and wraps it, while OnAngleChange nudges it sideways whenever the camera turns.
 */
using UnityEngine;

public class MovingCloud : MonoBehaviour {
	
	public float speed = 3f;
	/// <summary>
	/// Sideways shift per degree of camera rotation; with 0.01, a turn of 20 degrees moves the
	/// cloud 0.2 units.
	/// </summary>
	public float shiftPerCameraDegree = 0.01f;
	
	[SerializeField]
	private Camera cameraToUse;
	public float minSize = 0.7f;
	public float maxSize = 0.7f;
	 
	public float maxHeightDeviation = 0.1f;
	
	private Vector3 origInCamSpace;
	private Transform camTransform;
	private Bounds camBounds;
	private BoxCollider ownCollider;
	
	private float lastAngle;
	
	private float origY;
	
	// Use this for initialization
	void Start()
	{
		camTransform = cameraToUse.transform;
		transform.parent = camTransform;
		// Read after reparenting, so this baseline height is in camera space; each wrap picks a
		// new height of origY plus or minus maxHeightDeviation.
		origY = transform.localPosition.y;
		
		// For example, an orthographic size of 5 on a 1600x900 screen gives h = 10 and w ≈ 17.78,
		// so x spans about -8.89 to 8.89.
		float h = cameraToUse.orthographicSize * 2;
		float ratio = (float)Screen.width / (float)Screen.height;
		float w = ratio * h;
		camBounds = new Bounds(Vector3.zero, new Vector3(w, h, 1));
		
		ownCollider = collider as BoxCollider;
		
		PositionRandom();
		
		lastAngle = GameCameraRig.GetInstance().GetZAngle();
		GameCameraRig.GetInstance().OnAngleChange += OnAngleChange;
	}
	
	private void OnAngleChange(float newAngle)
	{
		// DeltaAngle takes the shortest signed difference, so a turn from 350 to 10 degrees counts
		// as +20, not -340.
		float angleDelta = Mathf.DeltaAngle(lastAngle, newAngle);
		lastAngle = newAngle;
		
		float xShift = this.shiftPerCameraDegree * angleDelta;
		this.transform.localPosition = Vector3Helper.ModifyX(this.transform.localPosition, this.transform.localPosition.x + xShift);
	}
	
	private void PositionRandom()
	{
		float x = Random.Range(camBounds.min.x, camBounds.max.x);
		this.transform.localPosition = Vector3Helper.ModifyX(this.transform.localPosition, x);
		
		ChangeHeightAndScale();
	}
	
	// Update is called once per frame
	void Update()
	{
		float delta = speed * Time.deltaTime;
		float newX = transform.localPosition.x - delta;
		transform.localPosition = Vector3Helper.ModifyX(this.transform.localPosition, newX);
		
		// The collider's right and left edges in camera space.
		float rightX = (ownCollider.center.x + ownCollider.size.x / 2) * transform.localScale.x + transform.localPosition.x;
		float leftX = (ownCollider.center.x - ownCollider.size.x / 2) * transform.localScale.x + transform.localPosition.x;
		
		// With speed positive, the cloud moves left; once its right edge passes the left bound,
		// its left edge is placed on the right bound.
		if (rightX < camBounds.min.x)
		{
			newX = camBounds.max.x + (ownCollider.size.x / 2 - ownCollider.center.x) * transform.localScale.x;
			transform.localPosition = Vector3Helper.ModifyX(this.transform.localPosition, newX);
			
			ChangeHeightAndScale();
			return;
		}
		
		// This branch handles a negative speed or an angle shift to the right, which can push the
		// cloud past the right bound.
		if (leftX > camBounds.max.x)
		{
			newX = camBounds.min.x - (ownCollider.size.x / 2 + ownCollider.center.x) * transform.localScale.x;
			transform.localPosition = Vector3Helper.ModifyX(this.transform.localPosition, newX);
			
			ChangeHeightAndScale();
			return;
		}
	}
	
	private void ChangeHeightAndScale()
	{
		float newSize = Random.Range(minSize, maxSize);
		transform.localScale = Vector3.one * newSize;
		
		float newHeight = origY + Random.Range(-maxHeightDeviation, maxHeightDeviation);
		this.transform.localPosition = Vector3Helper.ModifyY(this.transform.localPosition, newHeight);
	}
}
