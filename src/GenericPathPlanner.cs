/*
 * Chooses, one step at a time, which neighbouring map cell a walker moves to next.
 * ChooseNextTarget first moves the current cell onto the previous target, then DecideNewTarget
 * tries the candidate neighbours in random order. It rejects the cell just left and cells outside
 * the visible columns or in row 0, and asks ValidateCellFunction to accept each remaining one. The
 * chosen cell is passed back through the newTargetCell field, which both methods share. Subclasses
 * must override ValidateCellFunction and CheckPathValid, because the base versions throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericPathPlanner {
	class CellList:List<MapCell>{}
	
	public bool allowOffscreen = false;
	MapCell lastCell;
	MapCell currentCell;
	MapCell targetCell;
	Transform transform;

	bool isCellWeCameFrom = false;
	bool isInView = false;
	MapCell newTargetCell;
	int index;
	MapCell backupOption;
	
	CellList options = new CellList();
	
	public GenericPathPlanner(Transform _transform){
		transform = _transform;
	}

	protected virtual bool ValidateCellFunction(MapCell fromCell, MapCell newTargetCell, out bool useAsBackup) {
		throw new Exception("ValidateCellFunction not overridden");
	}

	public virtual bool CheckPathValid() {
		throw new Exception("CheckPathValidFunction not overridden");
	}

	public virtual void ResetAt(MapCell cell) {
		SetTargetCell(null);
		SetCurrentCell(cell);
		lastCell = cell;
	}

	protected virtual void SetCurrentCell( MapCell cell ) {
		currentCell = cell;
	}

	protected virtual void SetTargetCell( MapCell cell ) {
		targetCell = cell;
	}
	
	/// <summary>
	/// The answer is left in newTargetCell. When no candidate passes, it falls back to the latest
	/// backup, else to lastCell; right after ResetAt, lastCell equals the current cell, so the
	/// walker stays put.
	/// </summary>
	void DecideNewTarget(int columnStart, int columnEnd, MapCell prevCurrent)
	{
		backupOption = null;
		
		options.Clear();
	
		// A held A, D, W or S key narrows the choice to that one neighbour; with no key held, all
		// four are candidates.
		if ( Input.GetKey( KeyCode.A ) ) {
			options.Add(currentCell.w);
		}
		else if ( Input.GetKey( KeyCode.D ) ) {
			options.Add(currentCell.e);
		}
		else if ( Input.GetKey( KeyCode.W ) ) {
			options.Add(currentCell.n);
		}
		else if ( Input.GetKey( KeyCode.S ) ) {
			options.Add(currentCell.s);
		}
		else {
			options.Add(currentCell.n);
			options.Add(currentCell.s);
			options.Add(currentCell.e);
			options.Add(currentCell.w);
		}

		bool useAsBackup = false;
		
		while (options.Count > 0){
			// Removing each pick means every option is tried at most once, in random order.
			index = Mathf2.BetterRandomInt(0,options.Count-1);
			newTargetCell = options[index];
			options.RemoveAt(index);
			
			if (newTargetCell == null) {
				newTargetCell = null;
				continue;
			}
			
			isCellWeCameFrom = (newTargetCell == lastCell);
			
			if (newTargetCell == prevCurrent){
				newTargetCell = null;
				continue;
			}
			else if (isCellWeCameFrom){
				newTargetCell = null;
				continue;
			}
			
			if (!allowOffscreen) 
			{
				// Adding the map width lets a visible window that runs past the last column still
				// match cells near column 0.
				isInView = Mathf2.Between(  newTargetCell.xIndex, columnStart, columnEnd+1 )
						|| Mathf2.Between(  newTargetCell.xIndex+MapData.GetInstance().GetWidth(), columnStart, columnEnd+1 );

				// Cells in row 0 never count as in view.
				if ( isInView && newTargetCell.yIndex == 0 ) {
					isInView = false;
				}
			}
			else {
				isInView = true;
			}

			if ( isInView ) {
				if ( ValidateCellFunction( currentCell, newTargetCell, out useAsBackup ) ) {
					// A backup is remembered and the search goes on for a full accept; a later
					// backup replaces an earlier one.
					if ( useAsBackup ) {
						backupOption = newTargetCell;
						continue;
					}
					else {
						break;
					}
				}
			}

			newTargetCell = null;
		}
		
		if (newTargetCell == null){
			if ( backupOption != null ) {
				newTargetCell = backupOption;
			}
			else if ( lastCell == currentCell ) {
				newTargetCell = lastCell;
			}
			else {
				if ( lastCell == null ) {
					Debug.LogError("GameAnimal.DecideNewTarget: lastCell == null");
				}
				newTargetCell = lastCell;
			}
		}
	}

	public virtual void ChooseNextTarget(int newStartColumn)
	{	
		// currentCell is null before ResetAt or after TakeOffMap; the call then logs and changes
		// nothing.
		if ( currentCell == null ) 
		{
			Debug.LogError("currentCell == null");
			return;
		}

		MapCell prevCurrent = currentCell;

		// Moving onto the previous target first makes each call advance one step.
		if ( targetCell != null ) {
			SetCurrentCell(targetCell);
		}

		DecideNewTarget(
			newStartColumn,
			newStartColumn+MapView.VisibleColumns,		
			currentCell
			);

		if ( Application.isEditor ) {
			VerifyResult( newTargetCell );
		}

		SetTargetCell( newTargetCell );
		
		// The next call compares candidates against lastCell, so the walker does not turn straight
		// back unless nothing else passes.
		lastCell = currentCell;
	}

	MapCell VerifyResult( MapCell newTargetCell ) {
		if ( newTargetCell != lastCell && newTargetCell != currentCell && !newTargetCell.allNeighbours.Contains(currentCell) && currentCell != null ) {
			Debug.LogError("New target not next to current");
		}

		return newTargetCell;
	}

public MapCell GetLastCell() {	
	return lastCell;
}
public MapCell GetCurrentCell() {
	return currentCell;
}
public MapCell GetTargetCell() {
	return targetCell;
}

	public virtual void TakeOffMap() {
		if ( currentCell != null ) {
			SetCurrentCell(null);
			SetTargetCell(null);
		}
	}
}
