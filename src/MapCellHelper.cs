/*
 * Static queries over the map's cell grid. They find a neighbouring cell that passes a
 * caller-supplied predicate, map world positions into a cell's local unit square, and decide
 * whether road or rail traffic can pass between two cells. Positions are brought into a cell's
 * frame with the inverse of its transformMatrix, where x and z run from 0 to 1 across the cell.
 * The traffic checks compare the type on each side, with a train crossing counting as rail along
 * one axis and road along the other. Each cell is then asked whether it may exit toward the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapCellHelper
{
	/// <summary>
	/// Predicate used by the search methods to accept or reject a candidate cell.
	/// </summary>
	public delegate bool CheckCell( MapCell cell );

	public enum Direction
	{
		None,
		N,
		E,
		W,
		S,
	}

	/// <summary>
	/// Holds the cell being tested in FindValidCellAround8; being static, it is shared by every
	/// caller.
	/// </summary>
	static MapCell currentCell;

	public static MapCell CheckAtValidCell( Vector3 worldPosition, CheckCell checkFunction, MapCell baseCell, bool includeBase )
	{
		Vector3 localPosition = baseCell.transformMatrix.inverse.MultiplyPoint3x4( worldPosition );
		
		// The edges allow a 0.01 tolerance in local units: for example, local x 0.995 counts as
		// the east edge and 0.005 as the west edge.
		bool onWestEdge = Mathf2.Between( localPosition.x, -0.01f, 0.01f );
		bool onEastEdge = Mathf2.Between( localPosition.x, 0.99f, 1.01f );
		bool onNorthEdge = Mathf2.Between( localPosition.z, 0.99f, 1.01f );
		bool onSouthEdge = Mathf2.Between( localPosition.z, -0.01f, 0.01f );
		
		// The order N, E, W, S decides the winner on a corner: a point on both the north and east
		// edges returns n if it passes the check.
		if ( onNorthEdge && baseCell.n != null && checkFunction( baseCell.n ) ) {
			return baseCell.n;
		}
		else if ( onEastEdge && checkFunction( baseCell.e ) ) {
			return baseCell.e;
		}
		
		else if ( onWestEdge && checkFunction( baseCell.w ) ) {
			return baseCell.w;
		}
		else if ( onSouthEdge && baseCell.s != null && checkFunction( baseCell.s ) ) {
			return baseCell.s;
		}
		
		
		else if ( includeBase && checkFunction( baseCell ) ) {
			return baseCell;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the first of n, e, w, s that passes, then the base cell if includeBase is set,
	/// otherwise null.
	/// </summary>
	public static MapCell FindValidCellAround( MapCell baseCell, CheckCell checkFunction, bool includeBase )
	{
		if ( baseCell.n != null && checkFunction( baseCell.n ) ) {
			return baseCell.n;
		}
		else if ( baseCell.e != null && checkFunction( baseCell.e ) ) {
			return baseCell.e;
		}
		else if ( baseCell.w != null && checkFunction( baseCell.w ) ) {
			return baseCell.w;
		}
		else if ( baseCell.s != null && checkFunction( baseCell.s ) ) {
			return baseCell.s;
		}
		else if ( includeBase && baseCell != null && checkFunction( baseCell ) ) {
			return baseCell;
		}
		
		return null;
	}
	
	/// <summary>
	/// Tries the diagonal cells NE, SE, SW, NW, reached through the e and w neighbours, and returns
	/// the first that passes.
	/// </summary>
	public static MapCell FindValidCellAroundDiagonallyOnly( MapCell baseCell, CheckCell checkFunction, bool includeBase )
	{
		if ( baseCell.e.n != null && checkFunction( baseCell.e.n ) ) {
			return baseCell.e.n;
		}
		else if ( baseCell.e.s != null && checkFunction( baseCell.e.s ) ) {
			return baseCell.e.s;
		}
		else if ( baseCell.w.s != null && checkFunction( baseCell.w.s ) ) {
			return baseCell.w.s;
		}
		else if ( baseCell.w.n != null && checkFunction( baseCell.w.n ) ) {
			return baseCell.w.n;
		}
		else if ( includeBase && baseCell != null && checkFunction( baseCell ) ) {
			return baseCell;
		}
		
		return null;
	}
	
	/// <summary>
	/// Appends every passing diagonal in the same NE, SE, SW, NW order, with the base cell last.
	/// The list is not cleared, so the caller's earlier entries remain.
	/// </summary>
	public static void FindValidCellsAroundDiagonallyOnly( MapCell baseCell, CheckCell checkFunction, bool includeBase, ref List<MapCell> result ) {
		if ( baseCell.e.n != null && checkFunction( baseCell.e.n ) ) {
			result.Add( baseCell.e.n );
		}
		if ( baseCell.e.s != null && checkFunction( baseCell.e.s ) ) {
			result.Add( baseCell.e.s );
		}
		if ( baseCell.w.s != null && checkFunction( baseCell.w.s ) ) {
			result.Add( baseCell.w.s );
		}
		if ( baseCell.w.n != null && checkFunction( baseCell.w.n ) ) {
			result.Add( baseCell.w.n );
		}
		if ( includeBase && baseCell != null && checkFunction( baseCell ) ) {
		
			result.Add( baseCell);
		}		
	}
	
	public static MapCell FindValidCellAround8( MapCell baseCell, CheckCell checkFunction, bool includeBase )
	{		
		// Searches allNeighbours in stored order and returns the first match; the base cell is
		// only tried after every neighbour fails.
		for ( int i = 0; i < baseCell.allNeighbours.Count; ++i ) {
			currentCell = baseCell.allNeighbours[i];			
			if ( checkFunction( currentCell ) ) {
				return currentCell;
			}
		}
		
		if ( includeBase && baseCell != null && checkFunction( baseCell ) ) {
			return baseCell;
		}
		
		return null;
	}
	
	public static Vector3 FindClosestPositionInCell( Vector3 worldPosition, MapCell cell )
	{
		// The result stays in the cell's local coordinates and is not transformed back to world
		// space.
		Vector3 localPosition = cell.transformMatrix.inverse.MultiplyPoint3x4( worldPosition );
	
		// Clamps x and z to the cell square and leaves y unchanged: for example, local (1.4, 2,
		// -0.3) becomes (1, 2, 0).
		if ( !Mathf2.Between( localPosition.x, 0, 1 ) ) {
			if ( localPosition.x < 0 ) {
				localPosition.x = 0;
			}
			else {
				localPosition.x = 1;
			}
		}		
		if ( !Mathf2.Between( localPosition.z, 0, 1 ) ) {
			if ( localPosition.z < 0 ) {
				localPosition.z = 0;
			}
			else {
				localPosition.z = 1;
			}
		}
		
		return localPosition;
	}
	
	public static Vector3 FindClosestPositionOnCellCorners( Vector3 worldPosition, MapCell cell )
	{
		Vector3 localPosition = cell.transformMatrix.inverse.MultiplyPoint3x4( worldPosition );
		
		// Snaps each axis to the nearer of 0 or 1; because the comparison is strict, 0.5 goes to
		// 1. For example, (0.3, 5, 0.5) becomes (0, 0, 1).
		if ( Mathf.Abs( localPosition.x ) < Mathf.Abs( localPosition.x -1) ) {
			localPosition.x = 0;
		}
		else {
			localPosition.x = 1;
		}		
		
		if ( Mathf.Abs( localPosition.z ) < Mathf.Abs( localPosition.z - 1) ) {
			localPosition.z = 0;
		}
		else {
			localPosition.z = 1;
		}
		
		localPosition.y = 0;
		return localPosition;
	}
	
	/// <summary>
	/// Height is ignored, so only local x and z need to fall inside 0 to 1.
	/// </summary>
	public static bool IsInCell( Vector3 worldPosition, MapCell cell )
	{
		Vector3 localPosition = cell.transformMatrix.inverse.MultiplyPoint3x4( worldPosition );
		
		bool xRange = Mathf2.Between( localPosition.x, 0, 1 );
		bool zRange = Mathf2.Between( localPosition.z, 0, 1 );
		
		return xRange && zRange;
	}

	/// <summary>
	/// Passing None means any shared traffic type is accepted.
	/// </summary>
	public static bool CanTrafficConnect( MapCell a, MapCell b ) {
		return CanTrafficConnect( a, b, MapCell.TrafficType.None );
	}

	public static bool CanTrafficConnect( MapCell a, MapCell b, MapCell.TrafficType trafficType )
	{
		
		if ( a == null || b == null ) {
			return false;
		}
		
		// A cell with no traffic type never connects, whatever the other cell holds.
		if ( a.trafficType == MapCell.TrafficType.None || b.trafficType == MapCell.TrafficType.None ) {
			return false;
		}

		// The direction is taken from each side because a crossing's type and a straight cell's
		// exit rule both depend on the way traffic leaves.
		Direction aToB = DetermineDirection( a, b );
		Direction bToA = DetermineDirection( b, a );


		MapCell.TrafficType aTrafficType = a.trafficType;
		MapCell.TrafficType bTrafficType = b.trafficType;

		// For example, a crossing with sub ID 0 next to a rail cell on its east gets aToB = E, so
		// it counts as rail.
		if ( a.buildingID == BuildingType.TrainCrossing ) {
			aTrafficType = GetTrafficTypeForCrossing( a, aToB );
		}
		if ( b.buildingID == BuildingType.TrainCrossing ) {
			bTrafficType = GetTrafficTypeForCrossing( b, bToA );
		}


		bool canTrafficConnect;
		if ( aTrafficType != bTrafficType ) {
			canTrafficConnect = false;
		}
		else if ( trafficType != MapCell.TrafficType.None && trafficType != aTrafficType) {
			canTrafficConnect = false;
		}
		else {
			// Each cell is checked for an exit toward the other against the other's type, so both
			// ends must allow the link.
			bool aConnects = CanExitTo( a, aToB, bTrafficType );
			bool bConnects = CanExitTo( b, bToA, aTrafficType );

			canTrafficConnect = (aConnects && bConnects);
		}

		return canTrafficConnect;
	}

	/// <summary>
	/// Returns None when b is not a direct N, E, W or S neighbour of a.
	/// </summary>
	static Direction DetermineDirection( MapCell a, MapCell b ) {

		if ( b == a.e ) {
			return Direction.E;
		}
		else if ( b == a.w ) {
			return Direction.W;
		}
		else if ( b == a.n ) {
			return Direction.N;
		}
		else if ( b == a.s ) {
			return Direction.S;
		}

		return Direction.None;
	}

	static bool CanExitTo( MapCell a, Direction direction, MapCell.TrafficType trafficType ) {
		MapCell.TrafficType aTrafficType = a.trafficType;

		bool crossing = a.buildingID == BuildingType.TrainCrossing;

		if ( crossing ) {
			aTrafficType = GetTrafficTypeForCrossing( a, direction );
		}


		if ( aTrafficType != trafficType ) {
			return false;
		}


		// Once the type matches, a crossing always allows the exit, and a cell without the
		// straight-only flag allows every direction.
		if ( crossing ) {
			return true;
		}
		if ( !a.straightTrafficConnectionOnly ) {
			return true;
		}

		// For straight-only cells, buildingSubID holds the axis: Horizontal means east-west and Vertical
		// means north-south. Any other value rejects the exit.
		TrafficConnectionType connectionType = (TrafficConnectionType) a.buildingSubID;

		if ( a.straightTrafficConnectionOnly ) {
			if ( !crossing ) {
				if ( connectionType == TrafficConnectionType.Horizontal ) {
					return ( direction == Direction.E || direction == Direction.W );
				}
				else if ( connectionType == TrafficConnectionType.Vertical ) {
					return ( direction == Direction.S || direction == Direction.N );
				}
			}

			return false;
		}
		
		return true;
	}


	/// <summary>
	/// Sub ID 0 is rail east-west and road north-south; sub ID 1 swaps them.
	/// </summary>
	public static MapCell.TrafficType GetTrafficTypeForCrossing( MapCell cell, Direction direction ) {
		if ( cell.buildingSubID == 0 ) {
			switch ( direction ) {
			case Direction.E:
			case Direction.W:
				return MapCell.TrafficType.Rail;
			case Direction.N:
			case Direction.S:
				return MapCell.TrafficType.Road;
			}
		}
		else if ( cell.buildingSubID == 1 ) {
			switch ( direction ) {
			case Direction.N:
			case Direction.S:
				return MapCell.TrafficType.Rail;
			case Direction.E:
			case Direction.W:
				return MapCell.TrafficType.Road;
			}
		}

		// Any other sub ID, or a direction of None, ends here: it logs and returns None.
		Debug.LogError("MapCellHelper.GetTrafficTypeForCrossing: Crossing was neither Horizontal nor Vertical!" );
		return MapCell.TrafficType.None;
	}
}
