/*
 * Loads a sprite collection's atlas into its first material, using the "_sd" name in place of
 * every "_hd" unless HD applies.
 */
using UnityEngine;

public class HDSDBinaryAtlasLoader : tk2dTextureLoader 
{
	public bool editorUseHD;

	public override void AddLoad(tk2dSpriteCollectionData collection, bool permanent, bool readable) 
	{
		string collectionName = collection.spriteCollectionName;
		if (collectionName.Contains("_hd") && !UseHD())
		{
			collectionName = collectionName.Replace("_hd", "_sd");
		}
		BinaryAtlasLoader.Load(collection.materials[0], collectionName, permanent, readable);
	}
	
	private bool UseHD()
	{
		// HD applies only on iPhone with a screen height above 768, or in the editor when
		// editorUseHD is set.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(Screen.height > 768)
			{
				return true;
			}
		}
		else if(Application.isEditor)
		{
			return editorUseHD;
		}
		return false;
	}
}
