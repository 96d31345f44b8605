// Stand-in for 2D Toolkit's texture loading hook: a scene object to which sprite collections hand
// the loading of their textures. A collection calls AddLoad on the scene's loader when it loads
// (wakes); a subclass fills the collection's material.
using UnityEngine;

public class tk2dTextureLoader : MonoBehaviour
{
	/// <summary>The base leaves the material's texture as it is.</summary>
	public virtual void AddLoad(tk2dSpriteCollectionData collection, bool permanent, bool readable)
	{
	}
}
