/*
 * Slides the promo page camera between two marker transforms, using their local positions. Awake
 * places it at once from the connector's IsOnScreenPromoPage, and AnimateCameraIn or
 * AnimateCameraOut runs a 0.8 second cubic ease as a CsTask, stopping any move still running so
 * one move at a time drives the camera. When a move finishes it raises OnPageCameraIn or
 * OnPageCameraOut.
 */
using System.Collections;

using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageCamera : MonoBehaviour
	{
		[SerializeField]
		private Camera pageCamera;
		[SerializeField]
		private Transform pointCameraIn;
		[SerializeField]
		private Transform pointCameraOut;
		
		public delegate void CsPromoPageCameraHandler(CsPromoPageCamera pageCamera);
		public event CsPromoPageCameraHandler OnPageCameraIn;
		public event CsPromoPageCameraHandler OnPageCameraOut;
		
		private CsTask pageCameraAnimationTask;
		
		private void Awake()
		{
			PrepareCameraPosition();
		}
		
		private void PrepareCameraPosition()
		{
			bool isOnScreenPromoPage = CsMainScreenOverlay.GetConnector().IsOnScreenPromoPage();
			
			// The flag is inverted: true places the camera at pointCameraOut, false at
			// pointCameraIn.
			MoveCameraImmediate(isInPromoPage: !isOnScreenPromoPage);
		}
		
		public void AnimateCameraIn()
		{
			MoveCameraAnimate(isInPromoPage: true);
		}
		
		public void AnimateCameraOut()
		{
			MoveCameraAnimate(isInPromoPage: false);
		}
		
		private void MoveCameraAnimate(bool isInPromoPage)
		{
			if (pageCameraAnimationTask != null) {
				pageCameraAnimationTask.Stop();
			}
			
			Transform transformToMove = pageCamera.transform;
			Vector3 transformPosition = transformToMove.localPosition;
			
			Vector3 targetPosition = GetPointPosition(isInPromoPage);
            // The handler is read now, so listeners added after the move starts are not called
            // when it ends.
            CsPromoPageCameraHandler onComplete = isInPromoPage ? OnPageCameraIn : OnPageCameraOut;
			
			// The start is the camera's current position, so a move that interrupts another
			// continues from where that one stopped; moving in uses EaseOut and moving out uses
			// EaseIn.
			pageCameraAnimationTask = new CsTask(EaseCubicMove(transformToMove, transformPosition, targetPosition, time: 0.8f, 
			                                                   isEaseIn: !isInPromoPage, onComplete: onComplete), autoPlay: true);
		}
		
		private void MoveCameraImmediate(bool isInPromoPage)
		{
			pageCamera.transform.localPosition = GetPointPosition(isInPromoPage);
		}
		
		private Vector3 GetPointPosition(bool isInPromoPage)
		{
			Transform point = isInPromoPage ? pointCameraIn : pointCameraOut;
			return point.localPosition;
		}
		
		private IEnumerator EaseCubicMove(Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time, 
		                                  bool isEaseIn, CsPromoPageCameraHandler onComplete)
		{
			float progress = 0f;
			
			while (progress < 1f) {
				// With time 0.8 and a 0.02 s frame, progress rises 0.025 per frame, about 40
				// frames, and the clamp makes the last step land exactly on 1.
				progress += Time.deltaTime / time;
				progress = Mathf.Clamp(progress, 0f, 1f);
				
				// The easing is called as (t, begin 0, change 1, duration 1), giving a factor that
				// blends from start to end.
				float easingFactor = isEaseIn ? (float)CsCubic.EaseIn(progress, 0, 1, 1) : (float)CsCubic.EaseOut(progress, 0, 1, 1);
				transformToMove.localPosition = startPosition + easingFactor * (endPosition - startPosition);
				
				yield return null;
			}
			
			if (onComplete != null) {
				onComplete(this);
			}
		}
	}
}
