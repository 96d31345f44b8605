/*
 * Singleton controller for the combination panel. Its ring stays hung up until ShowRing releases
 * it. Clicking the ring refreshes the cards, selects the first one, shows its readout, scrolls to
 * the top and plays the open animation. Setup waits for the game's initialize event if the game is
 * not ready yet. The tweening flag blocks ring and back-button input while an animation runs. The
 * animation's completion callback decides whether the panel counts as on screen and turns swiping
 * on or off to match.
 */
using UnityEngine;

public class CombinationPanel : MonoBehaviour {

	private static CombinationPanel instance;

	[SerializeField]
	private CombinationReadout readout;

	[SerializeField]
	private CombinationBackButton backButton;

	[SerializeField]
	private CombinationPanelRing ring;

	[SerializeField]
	private CombinationSwipeContainer container;

	[SerializeField]
	private float openTime = 1f;

	private bool visible;
	private bool tweening;
	private bool onScreen;
	private bool opening;
	
	public static CombinationPanel GetInstance () {
		return instance;
	}

	private void Awake () {
		instance = this;
	}
	
	private void Start () {
		backButton.OnClick += OnBackButton;
		ring.OnClick += OnRingClick;

		if (CityBuilderGame.GetInstance().IsInitialized()) {
			OnInitialize();
		} else {
			CityBuilderGame.GetInstance().OnInitialize += OnInitialize;
		}
	}

	public bool IsOpen () {
		return onScreen || tweening;
	}

	private void OnInitialize () {
		// Unsubscribing here keeps a later initialize event from rebuilding the container a second
		// time.
		CityBuilderGame.GetInstance().OnInitialize -= OnInitialize;

		container.Initialize();
		container.ToggleInteractive(false);

		if (!visible) {
			ring.Hangup();
		}
	}

	public void ShowRing () {
		if (visible) return;
		visible = true;
		ring.Release();
	}

	private void OnRingClick (CombinationPanelRing ring) {
		if (tweening) return;

		container.Refresh();
		CombinationCard selectedCard = container.SelectFirstCard();
		readout.ShowForCard(selectedCard, openTime);

		container.SetToTop();

		Tween(true);
	}

	private void OnBackButton (CombinationBackButton button) {
		if (tweening) return;

		if (onScreen) {
			Tween (false);
		}
	}

	private void Tween (bool _in) {
		opening = _in;
		tweening = true;

		LeanTween.cancel(gameObject);

		if (_in) {
			// Rewinding makes the open animation start from its first frame. Speed 1 plays it, and
			// OnAnimationComplete sets the speed to 0 to pause it.
			animation.Rewind();
			animation.Play(AnimationPlayMode.Stop);
		}
		
		AnimationHelper.SetPlaySpeed(animation, 1f);

	}

	private void OnAnimationComplete () {
		tweening = false;
		onScreen = opening;
		container.ToggleInteractive(onScreen);
		AnimationHelper.SetPlaySpeed(animation, 0);
	}

}
