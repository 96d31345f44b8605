/*
 * Moves one particle effect onto a map cell's position and rotation and plays it, or parks it far
 * away and stops it. Awake stores the last-awoken component as the shared instance that
 * GetInstance returns.
 */
using UnityEngine;

public class HighlightParticles : MonoBehaviour
{

    private Transform ownTransform;

    private static HighlightParticles instance;

    [SerializeField]
    private ParticleSystem particles;


    public static HighlightParticles GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        ownTransform = transform;
        instance = this;
    }

    


    public void AppearAt(MapCell cell)
    {
        ownTransform.position = cell.position;
        ownTransform.rotation = cell.rotation;

        particles.Play();
    }

    public void Hide()
    {
        // Hiding moves the effect to (10000, 10000, 10000) instead of disabling the object.
        ownTransform.position = Vector3.one * 10000;

        particles.Stop();
    }

    void OnDrawGizmos()
    {
        // Draw a wire cube at the transforms position
        Gizmos.matrix = transform.localToWorldMatrix; // set matrix first
        float halfSize = 0.5f;
        float halfHeight = 1f;


        // In local space the box spans x 0 to 1, y 0 to 2 and z 0 to 1.
        Gizmos.DrawWireCube(new Vector3(halfSize, halfHeight, halfSize), new Vector3(halfHeight, halfHeight * 2, halfHeight));
    }
}
