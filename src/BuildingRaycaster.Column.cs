using UnityEngine;

public partial class BuildingRaycaster
{
	/// <summary>
	/// Walks the column north and intersects the ray with each cell's plane; a hit whose cell-local
	/// x and z lie in 0..1 (give or take ErrorMargin) gives (column, row).
	/// </summary>
	bool CheckColumn(MapCell columnCell, out Vector2 mapPos, Ray ray)
	{
		for (cell = columnCell; cell != null; cell = cell.n)
		{
			plane = new Plane(cell.up, cell.position);
			if (!plane.Raycast(ray, out enter))
			{
				continue;
			}

			hitDistance = enter;
			hit = ray.GetPoint(hitDistance);
			transformMatrix = cell.transformMatrix.inverse;
			cellPosition = transformMatrix.MultiplyPoint3x4(hit);
			if (cellPosition.x >= -ErrorMargin && cellPosition.x <= 1 + ErrorMargin && cellPosition.z >= -ErrorMargin && cellPosition.z <= 1 + ErrorMargin)
			{
				drawPosition = cell.center;
				delta = hit - drawPosition;
				Debug.DrawLine(drawPosition, drawPosition + delta);
				mapPos = new Vector2(cell.xIndex, cell.yIndex);
				return true;
			}
		}

		mapPos = Vector2.zero;
		return false;
	}
}
