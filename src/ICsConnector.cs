/*
 * Contracts a host game implements for the overlay and settings screens. ICsConnector supplies the
 * game id and the toggles for promotion, sound, music, purchases and a custom option. It also
 * covers parents and promo page navigation and per-store analytics keys. ICsTracking logs plain
 * and timed events. The enums name tracking parameters, deployment stores and ad placements.
 */
using System.Collections.Generic;

public interface ICsConnector
{
	int GetGameId();
	bool GetShowPromotion();
	void SetShowPromotion(bool on);
	bool HasSoundSettings();
	bool GetSoundEnabled();
	void SetSoundEnabled(bool on);
	bool GetMusicEnabled();
	void SetMusicEnabled(bool on);
	void CloseParentsPage();
	void OpenParentsPage();
	void ClosePromoPage();
	void OpenPromoPage();
	bool IsOnScreenPromoPage();
	string GetGooglePlayFlurryKey();
	string GetIOSFlurryKey();
	string GetSamsungFlurryKey();
	string GetAmazonFlurryKey();
	string GetOfficeFlurryKey();
	string GetToysRUsFlurryKey();
	void EnableTestMode();
	bool GetInAppPurchaseEnabled();
	void SetInAppPurchaseEnabled(bool on);
	bool HasCustomToggle();
	bool GetCustomToggleEnabled();
	void SetCustomToggleEnabled(bool on);
}

public interface ICsTracking
{
	void LogEvent(string e);
	void StartTimedEvent(string e);
	void StopTimedEvent(string e);
	/// <summary>
	/// These overloads attach string key-value parameters to the event.
	/// </summary>
	void LogEvent(string e, Dictionary<string, string> pars);
	void StartTimedEvent(string e, Dictionary<string, string> pars);
}

public enum CsTrackingParams
{
	GameID,
	TileID,
	On
}

public enum DeploymentPlatform
{
	Android,
	iOS,
	Amazon,
	Samsung,
	ToysRUs,
	Other
}

public enum FlurryAdPlacement
{
	BannerBottom,
	BannerTop,
	FullScreen
}
