/*
 * Finds the map cell under a screen point by casting a camera ray and testing visible map columns
 * one at a time with CheckColumn. The search starts from the column at the centre of the view. It
 * then walks toward the half of the screen the point lies in and stops at the first column that
 * reports a hit.
 */
using UnityEngine;

public partial class BuildingRaycaster
{
	public const float ErrorMargin = 0.05f;
	MapView mapView;
	MapData mapData;
    Camera gameCamera;

	public BuildingRaycaster()
	{
		mapData = MapData.GetInstance();
		mapView = MapView.GetInstance();
        gameCamera = GameCameraRig.GetInstance().GetCamera();
    }

	Plane plane = new Plane((Vector3.up), Vector3.zero);
	MapCell cell;
	float enter;
	Vector3 hit;
	float hitDistance;
	Vector3 drawPosition;
	Vector3 cellPosition;
	Vector3 delta;
	Matrix4x4 transformMatrix;

	public bool GetMapPositionUnderScreenPosition(Vector2 screenPosition, out Vector2 mapPosition)
	{
		Ray ray = gameCamera.ScreenPointToRay(screenPosition);

		int startColumn, endColumn;
		mapView.GetColumnsInView(out startColumn, out endColumn);
		
		// The modulo wraps the centre into 0 to width-1. For example, columns 18 to 23 with width
		// 20 give centre 20, which maps to cell 0.
		int centerColumn = (endColumn + startColumn) / 2;
		
		MapCell column = mapData.data[centerColumn % mapData.GetWidth()];

		Vector2 mapPos;
		
		// A point on the left half walks west through column.w down to startColumn; a point on the
		// right half walks east up to endColumn.
		if (gameCamera.ScreenToViewportPoint(screenPosition).x < 0.5f)
		{
			for (int xIndex = centerColumn; xIndex >= startColumn; xIndex--)
			{
				if(CheckColumn(column, out mapPos, ray))
				{
					mapPosition = mapPos;
					return true;
				}
				
				column = column.w;
			}
		}
		else
		{
			for (int xIndex = centerColumn; xIndex <= endColumn; xIndex++)
			{
				if(CheckColumn(column, out mapPos, ray))
				{
					mapPosition = mapPos;
					return true;
				}
					
				column = column.e;
			}
		}

		if (!Application.isEditor)
		{
			Debug.LogError("This should not happen: no column was hit!");
		}

		// When no column is hit, the result is false with a zero position, which callers must
		// ignore.
		mapPosition = Vector2.zero;
		return false;
	}
}
