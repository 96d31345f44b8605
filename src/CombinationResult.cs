/*
 * Shows the combination result in one of three ways: a question mark, a building sprite popped in
 * with an elastic scale tween, or an unbuilt building drawn with a dimmed material. The requested
 * state, type and delay are stored first. Calls made before Start are replayed there once the
 * normal material has been captured from the sprite.
 */
using UnityEngine;

public class CombinationResult : MonoBehaviour {

	[SerializeField]
	private tk2dSprite questionMarkSprite;

	[SerializeField]
	private tk2dSprite sprite;

	[SerializeField]
	private Material dimmedMaterial;

	private Material normalMaterial;

	private bool started;
	
	private float delay;
	private BuildingType type;
	public Color notBuiltColor;

	private State state = State.Unknown;

	void Start () {
		// The sprite's scene material is saved so SetBuildingType and SetToUnknown can undo the
		// dimmed material.
		normalMaterial = sprite.renderer.sharedMaterial;

		started = true;

		switch (state) {
			case State.Unknown:
				SetToUnknown();
				break;
			case State.Built:
				SetBuildingType(type, delay);
				break;
			case State.NotBuilt:
				SetToNotBuilt(type);
				break;
		}
	}


	public void SetBuildingType (BuildingType _type, float _delay) {
		state = State.Built;
		type = _type;
		delay = _delay;

		if (!started) return;

		sprite.spriteId = sprite.GetSpriteIdByName(type.ToString());
		sprite.renderer.enabled = true;
		questionMarkSprite.renderer.enabled = false;

		sprite.renderer.sharedMaterial = normalMaterial;

		// An earlier tween is cancelled so it cannot keep scaling the sprite while the new one
		// grows it from zero.
		LeanTween.cancel(sprite.gameObject);

		TweenIn (delay);
	}

	private void TweenIn (float delay) {
		sprite.transform.localScale = Vector3.zero;
		LeanTweenParams p = new LeanTweenParams();
		p.delay = delay;
		p.easeType = LeanTweenType.easeOutElastic;
		LeanTween.scale(sprite.gameObject, Vector3.one, CombinationColorSprite.TweenTime, p.ToHash());
	}

	public void SetToUnknown () {
		state = State.Unknown;

		if (!started) return;

		LeanTween.cancel(sprite.gameObject);
		// The scale is set back to one because a cancelled tween can leave it anywhere between
		// zero and one.
		sprite.transform.localScale = Vector3.one;
		sprite.renderer.enabled = false;
		questionMarkSprite.renderer.enabled = true;

		sprite.renderer.sharedMaterial = normalMaterial;
	}

	public void SetToNotBuilt (BuildingType buildingType) {
		state = State.NotBuilt;
		type = buildingType;

		if (!started) return;

		LeanTween.cancel(sprite.gameObject);
		sprite.spriteId = sprite.GetSpriteIdByName(type.ToString());
		sprite.transform.localScale = Vector3.one;
		sprite.renderer.enabled = true;
		questionMarkSprite.renderer.enabled = false;

		sprite.renderer.sharedMaterial = dimmedMaterial;
	}

	private enum State {
		Built,
		NotBuilt,
		Unknown
	}

}
