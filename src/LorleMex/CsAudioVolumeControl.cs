/*
 * Mutes or unmutes the AudioSource on the same GameObject from a sound flag polled each LateUpdate
 * through one connector shared by all instances and fetched from CsMainScreenOverlay until
 * non-null. Start switches the component off when the connector reports no sound settings, which
 * ends the polling.
 */
using UnityEngine;

namespace LorleMex
{
	public class CsAudioVolumeControl : MonoBehaviour
	{
		#region Members

		private AudioSource audioSource;
		private static ICsConnector connector = null;
		private bool isEnabled = true;

		#endregion
		
		#region MonoBehaviour
		
		private void Awake()
		{
			this.audioSource = GetComponent<AudioSource>();
		}
		
		private void Start()
		{
			ApplySoundSettings();
		}
		
		private void LateUpdate()
		{
			UpdateVolume();
		}
		
		#endregion
		
		#region Private Methods

		private ICsConnector GetConnector()
		{
			if (connector == null)
			{
                connector = CsMainScreenOverlay.GetConnector();
			}
			
			return connector;
		}

		private void ApplySoundSettings ()
		{
			if (GetConnector() != null)
			{
				bool hasVolumeControl = this.GetConnector().HasSoundSettings();
				enabled = hasVolumeControl;
			}
		}

		private void UpdateVolume()
		{
			if (GetConnector() != null)
			{
				bool enabledFromSettings = this.GetConnector().GetSoundEnabled();
				if (enabledFromSettings != isEnabled)
				{
					isEnabled = enabledFromSettings;
					// Written only on a change, and isEnabled starts true, so sound that starts
					// enabled keeps the source's own volume.
					audioSource.volume = (this.isEnabled == true) ? 1 : 0;
				}
			}
		}
		
		#endregion
	}
}
