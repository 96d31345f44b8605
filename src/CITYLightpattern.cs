using UnityEngine;

// Controller for the turning on and cycling of neon lightpatterns
public class CITYLightpattern : MonoBehaviour
{
    // The material the lightpattern has
    private Material material;
    
    // The sprite of the building the lightpattern is for.  Used for matching
    // the material to the same texture
    [SerializeField] private tk2dSprite normalSprite;
    [SerializeField] private Shader shader;


    // Renderers that have the lightpattern material
    [SerializeField] private Renderer[] renderers;
    // Animation for turning on the lights
    [SerializeField] private AnimationClip turnOnClip;
    // Animation for after turning on the lights
    [SerializeField] private AnimationClip patternClip;

    private void Start()
    {
        SetMaterials();
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }
    }
 
    public void TurnOn()
    {
        animation.Play(this.turnOnClip.name);

        // Invoke uses scaled time, so the pattern clip starts once the turn-on clip has played
        // through.
        Invoke("StartPattern", this.turnOnClip.length);
    }

    private void StartPattern()
    {
        animation.Play(this.patternClip.name);
    }
    
    // Assigns the building's texture to the light pattern material whenever
    // the material has no texture yet.  This is checked every frame.
    private void Update()
    {
        // Start runs before the first Update, so the material already exists here.
        if (material.mainTexture == null)
        {
            material.mainTexture = this.normalSprite.renderer.sharedMaterial.mainTexture;
        }
    }

    // Creates the single controlling material if needed and assigns it to all the renderers
    private void SetMaterials()
    {
        // All renderers share one material, so one texture assignment in Update covers every
        // light.
        if (this.material == null)
        {
            this.material = new Material(this.shader);
            this.material.name = "CITYLightpattern";
        }
        foreach (Renderer r in renderers)
        {
            // Using sharedMaterial avoids a separate material instance for each renderer.
            r.sharedMaterial = material;
        }
    }

    private void OnDrawGizmos()
    {
    }
}
