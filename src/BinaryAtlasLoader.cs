using UnityEngine;

public static class BinaryAtlasLoader
{
	/// <summary>
	/// Loads the named atlas picture from Resources into the material's main texture, at once, so
	/// the caller can read its size right after. permanent (kept across scenes) and readable
	/// (pixels kept for reading) concern memory only; nothing here unloads a texture. onLoaded, when
	/// given, is called once the texture is set; isReload tells that the material held that atlas.
	/// </summary>
	public static void Load(Material target, string atlasName, bool permanent, bool readable, System.Action<Material, string, bool> onLoaded = null)
	{
		Texture2D texture = Resources.Load(atlasName) as Texture2D;
		if (texture == null)
		{
			Debug.LogError("BinaryAtlasLoader: no atlas named " + atlasName);
			return;
		}
		bool isReload = target.mainTexture != null && target.mainTexture.name == atlasName;
		target.mainTexture = texture;
		if (onLoaded != null)
		{
			onLoaded(target, atlasName, isReload);
		}
	}
}
