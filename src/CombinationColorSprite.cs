/*
 * Shows one readout slot as an unknown placeholder, a paint-color sprite or a building sprite, and
 * pops colors and buildings in with an elastic scale tween after a delay. Each setter first stores
 * the request in fields. If Start has not run yet, it returns before touching any sprite, and
 * Start replays the latest request through ToggleVisible. While hidden, the slot gives its
 * AlignToNeighbour empty bounds so neighbouring elements close the gap. Showing it again restores
 * the bounds captured in Start.
 */
using UnityEngine;

public class CombinationColorSprite : MonoBehaviour {

	public const float TweenTime = 0.7f;

	[SerializeField]
	private tk2dSprite buildingSprite;

	private PaintingColor color;
	private BuildingType buildingType;
	private bool showingUnknown = true;

	private bool started;
	private bool on = true;

	private int unknownSpriteId;
	private tk2dSprite elementSprite;

	private float delay;
	private Bounds origBounds;
	private AlignToNeighbour aligning;
		
	void Start () {
		elementSprite = GetComponent<tk2dSprite>();
		aligning = GetComponent<AlignToNeighbour>();
		if (aligning != null) {
			origBounds = aligning.GetBounds();
		}
		// The sprite assigned in the scene at startup serves as the unknown placeholder, so
		// SetToUnknown can put it back after a color has replaced it.
		unknownSpriteId = elementSprite.spriteId;
		started = true;

		ToggleVisible(on);
	}

	public void SetToUnknown () {
		showingUnknown = true;
		if (!started) return;

		transform.localScale = Vector3.one;
		buildingSprite.renderer.enabled = false;
		elementSprite.renderer.enabled = true;
		elementSprite.spriteId = unknownSpriteId;
	}

	public void SetColor (PaintingColor _color, float _delay) {
		showingUnknown = false;
		color = _color;
		delay = _delay;
		buildingType = BuildingType.None;
		if (!started) return;

		// Color sprites are found by name, so an enum value named Red would look up the sprite
		// "color_red".
		string spriteName = "color_" + color.ToString().ToLower();
		elementSprite.spriteId = elementSprite.GetSpriteIdByName(spriteName);
		buildingSprite.renderer.enabled = false;
		elementSprite.renderer.enabled = true;

		TweenIn ();
	}

	public void SetBuilding (BuildingType type, float _delay) {
		showingUnknown = false;
		color = PaintingColor.None;
		delay = _delay;
		buildingType = type;

		if (!started) return;

		buildingSprite.spriteId = buildingSprite.GetSpriteIdByName(buildingType.ToString());
		buildingSprite.renderer.enabled = true;
		elementSprite.renderer.enabled = false;

		TweenIn ();
	}

	private void TweenIn () {
		// A running tween is cancelled first so it cannot keep scaling after the scale is reset to
		// zero.
		LeanTween.cancel(gameObject);
		transform.localScale = Vector3.zero;
		LeanTweenParams p = new LeanTweenParams();
		p.easeType = LeanTweenType.easeOutElastic;
		p.delay = delay;
		LeanTween.scale(gameObject, Vector3.one, TweenTime, p.ToHash());
	}

	public void ToggleVisible (bool _on) {
		on = _on;

		if (!started) return;

		// Showing again replays the stored state. Color is checked before building because
		// SetBuilding clears color to None.
		if (on) {
			if (showingUnknown) {
				SetToUnknown();
			}
			else if (color != PaintingColor.None) {
				SetColor(color, delay);
			}
			else {
				SetBuilding(buildingType, delay);
			}
		}
		else {
			buildingSprite.renderer.enabled = false;
			elementSprite.renderer.enabled = false;
		}

		if (aligning != null) {
			aligning.SetBounds (on ? origBounds : new Bounds());
		}
	}

	public Bounds GetBounds () {
		// The component is looked up here too because GetBounds can be called before Start has
		// filled the field.
		if (aligning == null) aligning = GetComponent<AlignToNeighbour>();
		return aligning.GetBounds();
	}

}
