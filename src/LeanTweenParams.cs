using System.Collections;
using UnityEngine;

public class LeanTweenParams {
	public LeanTweenType easeType = LeanTweenType.linear;
	public AnimationCurve animationCurve;
	public float delay;
	public string onComplete;
	public GameObject onCompleteTarget;
	public string onUpdate;
	public GameObject onUpdateTarget;

	/// <summary>
	/// Builds the option table passed to LeanTween. A set animationCurve eases in place of
	/// easeType; callbacks are added only when set.
	/// </summary>
	public Hashtable ToHash() {
		Hashtable hash = new Hashtable ();
		hash.Add ("delay", delay);

		if (animationCurve != null) {
			hash.Add ("ease", animationCurve);
		} else {
			hash.Add ("ease", easeType);
		}

		if (onUpdate != null) {
			hash.Add ("onUpdate", onUpdate);
			hash.Add ("onUpdateTarget", onUpdateTarget);
		}

		if (onComplete != null) {
			hash.Add ("onComplete", onComplete);
			hash.Add ("onCompleteTarget", onCompleteTarget);
		}

		return hash;
	}
}
