/*
 * Raises OnBackButtonTouched, passing itself, on each frame the Escape key goes down; with no
 * subscribers the press is ignored.
 */
using UnityEngine;

namespace LorleMex
{
	public class CsBackButtonListener : MonoBehaviour
	{	
		#region HANDLERS
		public delegate void CsBackButtonListenerHandler (CsBackButtonListener backButtonListener);
		#endregion

		#region EVENTS
		public event CsBackButtonListenerHandler OnBackButtonTouched;
		#endregion

		#region MonoBehaviour
		
		private void Start()
		{
			
		}
		
		private void LateUpdate ()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (this.OnBackButtonTouched != null)
				{
					this.OnBackButtonTouched(this);
				}
			}
		}		
		#endregion
	}
}
