using UnityEngine;

public class CustomEaseExample : MonoBehaviour {

	public AnimationCurve curve;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown(0)) {
			// convert to world position
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Keep the object's own depth so the tween only moves it in x and y, not to the camera
			// plane.
			pos.z = transform.position.z;

			// create custom tween params holder
			LeanTweenParams tweenParams = new LeanTweenParams();
			tweenParams.animationCurve = curve;

			// create tween 
			LeanTween.move(this.gameObject, pos, 1f, tweenParams.ToHash());
		}
	}
}
