/*
 * Draws a building icon on a card, switching between the normal material and a dimmed one that
 * shares its texture. Setters store their values and only touch rendering after Start, which
 * replays them. The first instance to awake becomes mainInstance and alone loads the icon atlas,
 * copying the loaded texture into the dimmed material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CombinationCardBuilding : MonoBehaviour
{
	[SerializeField]
	tk2dSprite buildingSprite;

	[SerializeField]
	Material dimmedMaterial;

	Material normalMaterial;

	bool started = false;

	bool dimmed = false;

	BuildingType buildingType;

	public bool editorUseHD;

	static CombinationCardBuilding mainInstance = null;

	void Awake()
	{
		if (mainInstance == null)
		{
			mainInstance = this;
		}
	}

	void Start()
	{
		normalMaterial = renderer.sharedMaterial;
		// Gives the dimmed material the same icon texture until the atlas load replaces it.
		dimmedMaterial.mainTexture = normalMaterial.mainTexture;

		started = true;

		ShowDimmed(dimmed);
		SetBuildingType(buildingType);

		if (mainInstance == this)
		{
			LoadIcons();
		}
	}

	void LoadIcons()
	{
		string iconsName;

		if (UseHD())
			iconsName = "buildingicons_hd_summer";
		else
			iconsName = "buildingicons_sd_summer";

		BinaryAtlasLoader.Load(normalMaterial, iconsName, false, false, OnMaterialLoaded);
	}

	/// <summary>
	/// HD only on iPhone with a screen taller than 768 pixels, or in the editor when editorUseHD is
	/// set; any other platform gets SD.
	/// </summary>
	bool UseHD()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (Screen.height > 768)
			{
				return true;
			}
		}
		else if (Application.isEditor)
		{
			return editorUseHD;
		}

		return false;
	}

	void OnMaterialLoaded(Material material, string name, bool isReload)
	{
		dimmedMaterial.mainTexture = material.mainTexture;
	}

	public void ShowDimmed(bool _dimmed)
	{
		dimmed = _dimmed;

		if (!started)
			return;

		renderer.sharedMaterial = dimmed ? dimmedMaterial : normalMaterial;
	}

	public void SetBuildingType(BuildingType _buildingType)
	{
		buildingType = _buildingType;

		if (!started)
			return;

		buildingSprite.spriteId = buildingSprite.GetSpriteIdByName(buildingType.ToString());
		// The sprite's renderer gets the same material choice, so dimming also applies to it.
		buildingSprite.renderer.sharedMaterial = dimmed ? dimmedMaterial : normalMaterial;
	}

	public void ToggleVisible(bool on)
	{
		renderer.enabled = on;
	}
	
	void OnDestroy()
	{
		// Releasing the slot lets a later instance's Awake become the one that loads icons.
		if (mainInstance == this)
		{
			mainInstance = null;
		}
	}
}
