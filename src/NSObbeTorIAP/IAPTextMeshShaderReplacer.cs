/*
 * Gives the renderer its own material and copies the font's atlas texture into it, once at Start
 * and again after every font texture rebuild; the callback is removed on destroy.
 */
using UnityEngine;

namespace NSObbeTorIAP
{
	public class IAPTextMeshShaderReplacer : MonoBehaviour {
        [SerializeField]
        Font font;
        [SerializeField]
        Material ownMaterial;
        void Start()
        {
            OnTextureRebuild();
            font.textureRebuildCallback += OnTextureRebuild;
        }
        void OnTextureRebuild()
        {
            renderer.sharedMaterial = ownMaterial;
            ownMaterial.mainTexture = font.material.mainTexture;
        }
        void OnDestroy()
        {
            font.textureRebuildCallback -= OnTextureRebuild;
        }
    }
}
