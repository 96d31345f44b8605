using UnityEngine;

/// <summary>
/// The actor of a building on its main cell, handed out by the HousePool. It rises out of the
/// ground when it appears and sinks back when it goes, transitionDepth deep; a house that has gone
/// is inactive and free for the pool to hand out again.
/// </summary>
public class House : MonoBehaviour
{
	public enum AppearanceEvent
	{
		TransitionStart,
		TransitionEnd,
		Immediate
	}

	public delegate void AppearanceHandler(AppearanceEvent appearanceEvent);
	public delegate void AnyAppearanceHandler(House house, AppearanceEvent appearanceEvent);

	public event AppearanceHandler onAppear;
	public event AppearanceHandler onDissappear;
	/// <summary>
	/// Raised for every appearance of any house.
	/// </summary>
	public static event AnyAppearanceHandler onAppearAny;

	public BuildingType buildingType;
	public int buildingSubID;
	public float transitionDepth = 1f;
	public float transitionTime = 0.5f;
	public float shakeTime = 0.4f;
	public float shakeAngle = 12f;

	[SerializeField]
	private bool canAttachAnimal;

	private HouseLogic logic;
	private MapCell currentCell;
	private int screenAppearanceCount;

	private bool transitioning;
	private bool appearing;
	private float transitionTimer;
	private Matrix4x4 transitionMatrix;
	private float shakeTimer;

	void Awake()
	{
		logic = GetComponent<HouseLogic>();
		if (logic != null)
		{
			logic.Initialize(this);
		}
	}

	public HouseLogic GetLogic()
	{
		return logic;
	}

	public MapCell GetCurrentCell()
	{
		return currentCell;
	}

	public bool CanAttachAnimal()
	{
		return canAttachAnimal;
	}

	public bool IsTransitioning()
	{
		return transitioning;
	}

	/// <summary>
	/// Bumped each time the pool hands the house out again, so a holder can tell whether it still
	/// has the same appearance.
	/// </summary>
	public int GetScreenAppearanceCount()
	{
		return screenAppearanceCount;
	}

	/// <summary>
	/// Rises out of the cell.
	/// </summary>
	public void AppearAt(MapCell cell)
	{
		Place(cell);
		Debug.Log("House: " + buildingType + "/" + buildingSubID + " at " + cell);
		StartTransition(ref cell.transformMatrix, true);
		RaiseAppear(AppearanceEvent.TransitionStart);
	}

	/// <summary>
	/// Stands on the cell at once.
	/// </summary>
	public void AppearAtNow(MapCell cell)
	{
		Place(cell);
		transitioning = false;
		SetDepth(ref cell.transformMatrix, 0);
		RaiseAppear(AppearanceEvent.Immediate);
	}

	/// <summary>
	/// Sinks into the cell of that matrix and goes back to the pool; incoming is the house that
	/// takes its place.
	/// </summary>
	public void Dissappear(ref Matrix4x4 cellMatrix, House incoming)
	{
		StartTransition(ref cellMatrix, false);
		if (onDissappear != null)
		{
			onDissappear(AppearanceEvent.TransitionStart);
		}
	}

	public void DissappearNow()
	{
		Gone(AppearanceEvent.Immediate);
	}

	/// <summary>
	/// Goes only if the house has not been handed out again since that count.
	/// </summary>
	public void DissappearNow(int appearanceCount)
	{
		if (appearanceCount == screenAppearanceCount)
		{
			DissappearNow();
		}
	}

	public void Shake()
	{
		shakeTimer = shakeTime;
		if (currentCell != null)
		{
			Debug.Log("House: " + buildingType + "/" + buildingSubID + " at " + currentCell + " shakes");
		}
	}

	void Place(MapCell cell)
	{
		currentCell = cell;
		screenAppearanceCount++;
		shakeTimer = 0;
		gameObject.SetActive(true);
	}

	void StartTransition(ref Matrix4x4 cellMatrix, bool rise)
	{
		transitionMatrix = cellMatrix;
		transitioning = true;
		appearing = rise;
		transitionTimer = 0;
		SetDepth(ref transitionMatrix, rise ? transitionDepth : 0);
	}

	/// <summary>
	/// Stands in the cell's frame, that deep below its surface, turned by the running shake.
	/// </summary>
	void SetDepth(ref Matrix4x4 cellMatrix, float depth)
	{
		Vector3 up = cellMatrix.MultiplyVector(Vector3.up);
		transform.position = cellMatrix.MultiplyPoint3x4(Vector3.zero) - up * depth;
		Quaternion rotation = Quaternion.LookRotation(cellMatrix.MultiplyVector(Vector3.forward), up);
		if (shakeTimer > 0)
		{
			rotation = Quaternion.AngleAxis(Mathf.Sin(shakeTimer / shakeTime * Mathf.PI * 4) * shakeAngle * shakeTimer / shakeTime, up) * rotation;
		}
		transform.rotation = rotation;
	}

	void Update()
	{
		if (shakeTimer > 0)
		{
			shakeTimer = Mathf.Max(0, shakeTimer - Time.deltaTime);
			if (!transitioning && currentCell != null)
			{
				SetDepth(ref currentCell.transformMatrix, 0);
			}
		}

		if (!transitioning)
		{
			return;
		}

		transitionTimer += Time.deltaTime;
		float t = Mathf.Clamp01(transitionTimer / transitionTime);
		SetDepth(ref transitionMatrix, transitionDepth * (appearing ? 1 - t : t));
		if (t < 1)
		{
			return;
		}

		transitioning = false;
		if (appearing)
		{
			RaiseAppear(AppearanceEvent.TransitionEnd);
		}
		else
		{
			Gone(AppearanceEvent.TransitionEnd);
		}
	}

	/// <summary>
	/// Off the map: inactive, then onDissappear.
	/// </summary>
	void Gone(AppearanceEvent appearanceEvent)
	{
		transitioning = false;
		currentCell = null;
		gameObject.SetActive(false);
		if (onDissappear != null)
		{
			onDissappear(appearanceEvent);
		}
	}

	void RaiseAppear(AppearanceEvent appearanceEvent)
	{
		if (onAppear != null)
		{
			onAppear(appearanceEvent);
		}
		if (onAppearAny != null)
		{
			onAppearAny(this, appearanceEvent);
		}
	}
}
