using UnityEngine;

namespace tk2dRuntime
{
	/// <summary>
	/// Used to force sprite collection builds
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Lets callers skip ForceBuild for objects not using this collection.
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		void ForceBuild();
	}
}
