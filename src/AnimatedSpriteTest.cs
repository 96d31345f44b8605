/*
 * Builds numMeshes pairs of dynamic meshes copied from baseMesh in Awake and keeps them in static
 * lists, so GetRandomMesh can hand out a normal mesh and its buffered twin from the same index.
 * Each Update rewrites the UVs of the normal meshes only, alternating every frame between two
 * small texture rectangles. Because the lists are static, the most recent Awake replaces them, and
 * GetRandomMesh needs some Awake to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatedSpriteTest : MonoBehaviour
{
	
	public Mesh baseMesh;
	public int numMeshes = 20;
	public List<Mesh> meshesDup;
	/// <summary>
	/// Stays null until Awake runs.
	/// </summary>
	private static List<Mesh> meshes = null;
	private static List<Mesh> buffermeshes;
	
	
	/// <summary>
	/// One UV array per normal mesh, taken from baseMesh and then edited in place every frame.
	/// </summary>
	private Vector2[][] uvs;
	private List<Color[]> colors;
	
	public static bool other = false;
	void Awake()
	{
		meshes = new List<Mesh>();
		buffermeshes = new List<Mesh>();
		
		uvs = new Vector2[numMeshes][];
		colors = new List<Color[]>();
		for (int i = 0; i < numMeshes; i++)
		{
			Mesh mesh = new Mesh();
			
			mesh.vertices 	= baseMesh.vertices;
			mesh.uv 		= baseMesh.uv;
			mesh.triangles 	= baseMesh.triangles ;
			mesh.MarkDynamic();
			mesh.name = "normal";
			
			// Update writes indices 0 to 3 of this array, so baseMesh needs at least four UVs.
			uvs[i] = baseMesh.uv;
			colors.Add(new Color[4]);
			
			meshes.Add(mesh);
			
			mesh = new Mesh();
			
			mesh.vertices 	= baseMesh.vertices;
			mesh.uv 		= baseMesh.uv;
			mesh.triangles 	= baseMesh.triangles;
			mesh.MarkDynamic();
			mesh.name = "buffered";
			buffermeshes.Add(mesh);
			
			
		}
		temp = new Vector2[4];
		meshesDup = new List<Mesh>(meshes);
		
	}
	void Start()
	{
		
		
	}
	private bool flip = false;
	private Vector2[] temp;
	void Update()
	{
		Vector2 uv;
		Vector2 add = new Vector2(0.00999f, 0.00999f);
		Color c = flip?Color.red:Color.blue;
		// Toggling before the branch means the first frame uses the rectangle near the origin.
		flip =  !flip;
		for (int i = 0; i < numMeshes; i++)
		{
			
			
			
			temp = uvs[i];
			if (flip)
			{
				temp[0] = new Vector2(0.0f,0.0f);
				temp[1] = new Vector2(0.1f,0.0f);
				temp[2] = new Vector2(0.1f,0.1f);
				temp[3] = new Vector2(0.0f,0.1f);
			}
			else
			{
				temp[0] = new Vector2(0.9f,0.9f);
				temp[1] = new Vector2(0.99f,0.9f);
				temp[2] = new Vector2(0.99f,0.99f);
				temp[3] = new Vector2(0.9f,0.99f);
			}
			
			for (int n = 0; n < 4; n++)
			{
				uv = temp[n];
				uv +=  add;
				// The wrap never changes these values: 0.99 + 0.00999 = 0.99999, which is still
				// under 1.
				uv.x %= 1;
				uv.y %= 1;
				temp[n] = uv;
			}
			
			meshes[i].uv = temp;
		}
	}
	
	
	public static Mesh GetRandomMesh(out Mesh buffer)
	{
		// Using one index for both lists keeps the returned mesh paired with its buffer.
		int index = Mathf2.BetterRandomInt(0,meshes.Count-1);
		buffer = buffermeshes[index];
		return meshes[index];
	}
}
