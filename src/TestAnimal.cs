/*
 * Keeps a static registry of live TestAnimal objects, each circling its start position while
 * spinning, with a random texture offset, and reports which ones lie within 5 units of a point at
 * height 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestAnimal : MonoBehaviour
{

    private Vector3 origPosition;
    private Transform ownTransform;
    static List<TestAnimal> instances;

    // Use this for initialization
    void Awake()
    {        
        if (instances == null)
        {
            instances = new List<TestAnimal>();
        }

        // GetCloseTo treats a null result list as no object having woken yet, which also means
        // instances is still null.
        ret = new List<TestAnimal>();
    
        instances.Add(this);

        ownTransform = transform;
        
    }

    void Start()
    {
        origPosition = ownTransform.localPosition;
        ownTransform.Rotate(0, Random.Range(0f, 360f), 0);
        Material material = GetComponentInChildren<SkinnedMeshRenderer>().material;
        material.mainTextureOffset += Random.insideUnitCircle * 0.01f;
        
        material.name += material.mainTextureOffset.x;
    }

    float z, x, y;

    // Update is called once per frame
    void Update()
    {
        x = Mathf.Cos(Time.time);
        z = Mathf.Sin(Time.time);
        // x and z trace a unit circle around origPosition once every 2π seconds, and y comes from
        // DoSomething.
        ownTransform.localPosition = origPosition + new Vector3(x, y, z);
        ownTransform.Rotate(0, Time.deltaTime * 180, 0);
    }

    public void DoSomething()
    {
        y += 0.01f;
        // y climbs by 0.01 per call and wraps at 1, so 0.995 becomes about 0.005.
        y %= 1;
    }

    static Vector3 vector;
    static List<TestAnimal> ret;
    static TestAnimal instance;

    public static List<TestAnimal> GetCloseTo(float x, float z)
    {
        if (ret == null)
        {
            return new List<TestAnimal>();    
        }

        // The same list is returned every call and cleared on the next one, so callers must copy
        // it to keep results.
        ret.Clear();


        vector.Set(x, 0.0f, z);


        for (int i = 0; i < instances.Count; i++)
        {
            instance = instances[i];

            // Distance is measured in 3D from height 0, so an object's world height counts toward
            // the 5-unit limit.
            if (Vector3.Distance(instance.ownTransform.position, vector) <= 5.0f)
            {
                ret.Add(instance);
            }
        }


        return ret;
    }

    void OnDestroy()
    {
        instances.Remove(this);
    }
}
