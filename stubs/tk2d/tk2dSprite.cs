// Stand-in for 2D Toolkit (tk2d 1.x): a sprite collection (names and materials), sprites that show
// one of its sprites through the renderer beside them, and animated sprites that step through
// frames. Nothing is drawn; the host's "look" prints the sprite's name.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string spriteCollectionName;
	public Material[] materials;
	/// <summary>The sprites of the collection; a sprite id is an index here.</summary>
	public string[] spriteNames;

	/// <summary>The collection's texture loads as it wakes, through the scene's texture loader if
	/// there is one (neither kept across scenes nor readable).</summary>
	protected void Awake()
	{
		tk2dTextureLoader loader = FindObjectOfType<tk2dTextureLoader>();
		if (loader != null) loader.AddLoad(this, false, false);
	}
}

public class tk2dSprite : MonoBehaviour, ILookContent
{
	public tk2dSpriteCollectionData collection;
	[SerializeField] private int _spriteId;
	[SerializeField] private Color _color = Color.white;

	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public Color color { get { return _color; } set { _color = value; } }

	/// <summary>The sprite's id in its collection, or -1 when the collection has no such sprite.</summary>
	public int GetSpriteIdByName(string name)
	{
		return System.Array.IndexOf(collection.spriteNames, name);
	}

	/// <summary>The renderer draws with the collection's material, as tk2d sets it up.</summary>
	protected void Awake()
	{
		if (renderer != null && renderer.sharedMaterial == null && collection != null && collection.materials.Length > 0)
		{
			renderer.sharedMaterial = collection.materials[0];
		}
	}

	public string LookContent
	{
		get
		{
			bool known = collection != null && _spriteId >= 0 && _spriteId < collection.spriteNames.Length;
			// A material other than the collection's own (a dimmed copy, say) is named too.
			Material m = renderer != null ? renderer.sharedMaterial : null;
			bool own = m == null || collection == null || collection.materials.Length == 0 || m == collection.materials[0];
			return "sprite " + (known ? collection.spriteNames[_spriteId] : "#" + _spriteId) + (own ? "" : " (" + m.name + ")");
		}
	}
}

public class tk2dAnimatedSprite : tk2dSprite
{
	/// <summary>The clip: sprite ids shown one after another.</summary>
	public int[] frames = new int[0];
	public float fps = 10f;
	public bool loop = true;
	private bool playing;
	private float clipTime;

	public void Play()
	{
		playing = true;
		SetFrame(0);
	}

	public void Stop()
	{
		playing = false;
	}

	public void SetFrame(int frame)
	{
		clipTime = frame / fps;
		if (frames.Length > 0) spriteId = frames[Mathf.Clamp(frame, 0, frames.Length - 1)];
	}

	private void Update()
	{
		if (!playing || frames.Length == 0) return;
		clipTime += Time.deltaTime;
		int frame = Mathf.FloorToInt(clipTime * fps);
		if (frame >= frames.Length)
		{
			if (!loop) { playing = false; frame = frames.Length - 1; }
			else frame %= frames.Length;
		}
		spriteId = frames[frame];
	}
}
