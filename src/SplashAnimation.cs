/*
 * Drives the title screen: it plays Animation clips for the intro, for panning up to the saves and
 * for panning back down, and manages the play button and a waving hippo. TryPlay picks the steps
 * for a PlayOccasion and re-subscribes to the play button; OnClick unsubscribes and raises
 * OnPlayButtonClicked. While isWaiting is set, Update rolls for another hippo wave every 10
 * seconds and keeps the hippo idle between waves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SplashAnimation : MonoBehaviour {

	[SerializeField] private PlayButton playButton;
	[SerializeField] private CITYLightpattern pattern;
	[SerializeField] private splashSoundSupplier soundSupplier;
	[SerializeField] private HippoForSplash hippo;
	[SerializeField] private AnimationClip introClip;
	[SerializeField] private AnimationClip panupClip;
	[SerializeField] private AnimationClip pandownClip;

	/// <summary>
	/// The Time.time of the last wave roll, which the 10-second check in Update measures from.
	/// </summary>
	private float HippoHiStartTime;
	private bool isWaiting;
	private CsCityConnector csConnector;
	private Action dispatchOnAnimationComplete;

	public event Action OnPanUpStart;
	public event Action OnPannedUp;
	public event Action OnPannedDown;
	public event Action OnPlayButtonClicked;

	public enum PlayOccasion {
		AppLaunch,
		ToSplash,
		BackFromGame,
		BackFromSaves,
		ToSaves
	}

	public bool editorSkipHippo;

	private void Start() {
		Vector3 p0 = new Vector3(0.0f, 0.0f, 0.0f);
		Vector3 p1 = new Vector3(2.0f, 1.0f, 0.0f);
		Vector3 p2 = new Vector3(3.0f, 0.0f, 0.0f);
		Vector3 p3 = new Vector3(2.0f, 0.0f, 0.0f);
	}

	/// <summary>
	/// Cancels any pending Invoke first, so a launch timer never fires after switching to another
	/// occasion. Each call leaves OnClick subscribed once, and only OnClick removes it.
	/// </summary>
	public void TryPlay(PlayOccasion occasion) {
		CancelInvoke();

		switch(occasion) {
		case PlayOccasion.AppLaunch:
			animation.Play(introClip.name);
			// Sample applies the clip's pose at once instead of on the next animation update.
			animation.Sample();
			if (Application.isEditor && editorSkipHippo) {
				// In the editor with editorSkipHippo set, the "splashscreen" state jumps to 9 s.
				animation["splashscreen"].time = 9f;
			}
			HangupLetters();
			// The delay uses the length of the component's default clip, which is not necessarily
			// introClip.
			Invoke("OnAnimationEnd", animation.clip.length);
			break;
		case PlayOccasion.BackFromGame:
			hippo.HideTheStar();
			TurnOnCITY();
			playButton.ShowImmediate();
			// The scene is put straight into its end state, and the hippo loop starts.
			// HippoHiStartTime is not reset here, so if more than 10 s have passed since the last
			// roll, Update rolls on the next frame.
			isWaiting = true;
			CsMainScreenOverlay.ImmediatelyShowOverlay();
			break;
		case PlayOccasion.BackFromSaves:
			playButton.Show();
			break;
		case PlayOccasion.ToSaves:
			hippo.HideTheStar();
			animation.Play(panupClip.name);
			animation.Sample();
			CsMainScreenOverlay.AnimateOutOverlay();
			if (OnPanUpStart != null) {
				OnPanUpStart();
			}
			break;
		case PlayOccasion.ToSplash:
			animation.Play(pandownClip.name);
			animation.Sample();
			break;
		}

		playButton.OnClick -= OnClick;
		playButton.OnClick += OnClick;
	}

	private void AnimateInOverlay() {
		CsMainScreenOverlay.AnimateInOverlay();
	}

	private void OnPanDownComplete() {
		// Once the pan down ends, listeners are told and the play button returns through the
		// BackFromSaves path.
		if (OnPannedDown != null) {
			OnPannedDown();
		}
		TryPlay (PlayOccasion.BackFromSaves);
	}

	private void OnPanUpComplete() {
		if (OnPannedUp != null) {
			OnPannedUp();
		}
	}

	private void HangupLetters() {
		List<SplashLetter> letters = UnityObjectHelper.FindObjectsByTypeAsList<SplashLetter>();
		for(int i = 0; i < letters.Count; i++) {
			SplashLetter letter = letters[i];
			letter.Hangup();
		}
	}

	private void HippoAnimation(string name) {
		hippo.PlayAnimation(name);
	}

	private void DropLetters() {
		List<SplashLetter> letters = UnityObjectHelper.FindObjectsByTypeAsList<SplashLetter>();

		// Letters drop from left to right, each 0.3 s after the one before it, so the third from
		// the left drops at 0.6 s.
		letters.Sort(new Comparison<SplashLetter>(SortLetter));
		SplashLetter letter;
		for(int i = 0; i < letters.Count; i++) {
			letter = letters[i];
			letter.ReleaseDelayed(i * .3f);
		}
	}

	private void TurnOnCITY() {
		pattern.TurnOn();
	}

	private void ShowPlayButton() {
		AnimateInOverlay();
		playButton.Show();
		PlaySound("ShowPlayButton");
	}

	private void PlayHippoHiOrIdle() {
		// Starts a wave now, restarts the 10-second clock and turns on the waiting loop.
		PlayHippoHi();
		HippoHiStartTime = Time.time;
		isWaiting = true;
	}

	private void PlayHippoHi() {
		hippo.PlayAnimation("wave");
		PlaySound("hippoHi");
	}

	private void Update() {
		if (isWaiting) {
			// Every 10 s, a roll in the range -10 to 10 decides: a positive value waves again, and
			// either way the clock restarts. Between rolls, the hippo goes back to idle whenever
			// its animation stops.
			if (Time.time - HippoHiStartTime > 10f) {
				float diceSide = UnityEngine.Random.Range(-10f, 10f);
				if (diceSide > 0f) {
					PlayHippoHi();
					HippoHiStartTime = Time.time;
				} else {
					HippoHiStartTime = Time.time;
				}
			} else {
				if (!hippo.hippoAnimation.isPlaying) {
					hippo.PlayAnimation("idle");
				}
			}
		}

		// The callback is not cleared here, so it fires on every frame in which no clip is
		// playing.
		if (dispatchOnAnimationComplete != null && !animation.isPlaying) {
			dispatchOnAnimationComplete();
		}
	}

	private void OnAnimationEnd() {
	}

	private int SortLetter(SplashLetter a, SplashLetter b) {
		// Sorts by x, ascending. Letters with equal x compare as 0, and since List.Sort is
		// unstable they may drop in either order.
		if (a.transform.position.x < b.transform.position.x) {
			return -1;
		} else if (a.transform.position.x > b.transform.position.x) {
			return 1;
		}
		return 0;
	}


	private void OnClick() {
		// Unsubscribing first means a click is handled once until TryPlay subscribes again;
		// clearing isWaiting stops the hippo loop.
		playButton.OnClick -= OnClick;
		if (OnPlayButtonClicked != null) {
			OnPlayButtonClicked();
		}
		PlaySound("ClickPlayButton");
		isWaiting = false;
	}

	private void PlaySound(string name) {
		soundSupplier.PlaySound(name);
	}
}
