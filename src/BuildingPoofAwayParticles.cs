/*
 * Moves one shared emitter to a point, orients it, emits a single particle and plays a sound; the
 * last component to awake becomes the static instance, which is cleared on destroy.
 */
using UnityEngine;

public class BuildingPoofAwayParticles : MonoBehaviour
{
    private static BuildingPoofAwayParticles instance;

    [SerializeField]
    private ParticleSystem particles;

    private Transform ownTransform;

    private AudioSource PoofAwaySound;

    public static BuildingPoofAwayParticles GetInstance()
    {
        return BuildingPoofAwayParticles.instance;
    }

    private void Awake()
    {
        BuildingPoofAwayParticles.instance = this;
        this.ownTransform = base.transform;
        this.PoofAwaySound = base.GetComponentInChildren<AudioSource>();
    }

    public void ShowAt(Vector3 position, Vector3 up)
    {
        this.ownTransform.position = position;
        // Aims the local Y axis along up before emitting.
        this.ownTransform.up = up;
        this.particles.Emit(1);
        this.PoofAwaySound.Play();
    }

    private void OnDestroy()
    {
        // Clears the static reference whichever component is destroyed, so GetInstance then
        // returns null.
        BuildingPoofAwayParticles.instance = null;
    }
}
