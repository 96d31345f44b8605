/*
 * Collects tween settings in typed fields, and ToHash turns them into the Hashtable of named
 * arguments that the tween engine reads. Defaults are linear easing, a time of 1 and no delay.
 */
using System.Collections;
using UnityEngine;

namespace NSObbeTorIAP
{
	public class IAPiTweenParams {
		public bool isLocal;
		public string onComplete;
		public GameObject onCompleteTarget;
		public object onCompleteParams;
		public string onUpdate;
		public GameObject onUpdateTarget;
		public object onUpdateParams;
		
		public float delay;
		public Vector3 amount;
		public Vector3 position;
		public Vector3 scale;
		public Vector3 rotation;
		public object from;
		public object to;
		public string name;
		public IAPiTween.EaseType easeType = IAPiTween.EaseType.linear;
		public float time = 1;
		
		public Hashtable ToHash() {
			Hashtable hash = new Hashtable ();
			hash.Add ("delay", delay);
			hash.Add ("time", time);
			hash.Add ("easetype", easeType);
			
			// Each callback name is added only when set, together with its target object. The
			// params entries are added independently of the names.
			if (onUpdate != null) {
				hash.Add ("onUpdate", onUpdate);
				hash.Add ("onUpdateTarget", onUpdateTarget);
			}
			
			if (onComplete != null) {
				hash.Add ("onComplete", onComplete);
				hash.Add ("onCompleteTarget", onCompleteTarget);
			}
			
			if (onCompleteParams != null) {
				hash.Add("oncompleteparams", onCompleteParams);
			}
			
			if (onUpdateParams != null) {
				hash.Add("onupdateparams", onUpdateParams);
			}
			
			// from and to are added only as a pair, so if either is null both are left out.
			if (from != null && to != null) {
				hash.Add ("from", from);
				hash.Add ("to", to);
			}
			
			if (name != null) {
				hash.Add ("name", name);
			}
			
			// These entries are always present, so unset vectors arrive as Vector3.zero rather
			// than being absent.
			hash.Add ("islocal", isLocal);
			hash.Add ("amount", amount);
			hash.Add ("position", position);
			hash.Add ("scale", scale);
			hash.Add ("rotation", rotation);
		
			return hash;
		}
	}
}
