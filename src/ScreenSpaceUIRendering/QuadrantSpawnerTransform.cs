/*
 * Splits the box between two corner transforms into a grid of cells and hands out random points
 * inside cells not yet used, one per cell. Reset reads the corners, computes cell sizes and
 * rebuilds the free-cell list, which SpawnObject and PopQuadrantPosition consume by removing
 * entries. Padding fractions keep points away from each cell's sides, and editor gizmos draw the
 * grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuadrantSpawnerTransform : MonoBehaviour
{
	public Transform lowerLeftFrontCorner;
	public Transform upperRightBackCorner;
	public Transform objectParent;
	
	/// <summary>
	/// Fraction of a cell's size kept clear on each side along this axis; at 0.5 the range shrinks
	/// to the cell's center.
	/// </summary>
	[Range(0, 0.5f)] public float quadrantPaddingX;
	[Range(0, 0.5f)] public float quadrantPaddingY;
	[Range(0, 0.5f)] public float quadrantPaddingZ;
	
	public int numQuadrantsX = 5;
	public int numQuadrantsY = 5;
	public int numQuadrantsZ = 5;
	
	/// <summary>
	/// Cells still free; taken from the front or by filtered search, and refilled only by Reset.
	/// </summary>
	private List<Pos> availableQuadrants;
	public Transform spawningObject;
	
	private Vector3 corner0, corner1;
	private float quadrantSizeX, quadrantSizeY, quadrantSizeZ;
	
	private void Start()
	{
		Reset();
	}
	
	/// <summary>
	/// Order matters: sizes need the corners and points need the sizes. Call again after moving the
	/// corners or changing counts; it also frees every cell.
	/// </summary>
	public void Reset()
	{
		UpdateCorners();
		UpdateQuadrantSizes();
		ResetAvailableQuadrants();
	}
	
	private void ResetAvailableQuadrants()
	{
		availableQuadrants = new List<Pos>();
		
		for(int qX = 0; qX<numQuadrantsX; qX++)
		{
			for(int qY = 0; qY<numQuadrantsY; qY++)
			{
				for(int qZ = 0; qZ<numQuadrantsZ; qZ++)
				{
					availableQuadrants.Add(new Pos(qX, qY, qZ));
				}
			}
		}
		// The order left by Shuffle decides which cell PopQuadrantPosition and unfiltered spawns
		// take next.
		availableQuadrants.Shuffle();
	}
	
	private void UpdateCorners()
	{
		corner0 = lowerLeftFrontCorner.transform.position;
		corner1 = upperRightBackCorner.transform.position;
	}
	
	private void UpdateQuadrantSizes()
	{
		quadrantSizeX = (corner1.x - corner0.x) / numQuadrantsX;
		quadrantSizeY = (corner1.y - corner0.y) / numQuadrantsY;
		quadrantSizeZ = (corner1.z - corner0.z) / numQuadrantsZ;
	}
	
	public Transform SpawnObject()
	{
		if(spawningObject) return SpawnObject(spawningObject);
		Debug.LogWarning("Trying to use QuadrantSpawner to spawn without default Object!");
		return null;
	}
	
	public Transform SpawnObject(Transform o)
	{
		return SpawnObject(o, null, null);
	}
	public Transform SpawnObject(Transform o, int minQuadX, int maxQuadX, int minQuadY, int maxQuadY, int minQuadZ, int maxQuadZ)
	{
		return SpawnObject(o, new Pos(minQuadX, minQuadY, minQuadZ), new Pos(maxQuadX, maxQuadY, maxQuadZ));
	}
	/// <summary>
	/// Picks the first free cell whose indices lie inside the inclusive min and max on all three
	/// axes; with either bound null, the first free cell is used.
	/// </summary>
	public Transform SpawnObject(Transform o, Pos minPos, Pos maxPos)
	{
		int toSpawnInPos = 0;
		if(minPos != null && maxPos != null)
		{
			for(; toSpawnInPos<availableQuadrants.Count; toSpawnInPos++)
			{
				if(IsPosWithinLimits(availableQuadrants[toSpawnInPos], minPos, maxPos)) break;
			}
		}
		
		// Reached both when no cell matches the filter and when no cells are left.
		if(toSpawnInPos >= availableQuadrants.Count)
		{
			Debug.LogWarning("QuadrantSpawner trying to look for empty Quadrant. " + availableQuadrants.Count + " remaining, but none remaining that match filter.");
			return null;
		}
		
		Transform newObj = Instantiate(o, GetRandomPointInQuadrant(availableQuadrants[toSpawnInPos]), Quaternion.identity);
		// SetParent keeps the world position given to Instantiate; the scale is then forced to
		// one.
		newObj.SetParent(objectParent);
		newObj.localScale = Vector3.one;
		
		availableQuadrants.RemoveAt(toSpawnInPos);
		
		return newObj;
	}
	
	public Vector3 PopQuadrantPosition()
	{
		if(availableQuadrants.Count > 0)
		{
			var random = GetRandomPointInQuadrant(availableQuadrants[0]);
			availableQuadrants.RemoveAt(0);
			return random;
		}
		Debug.LogWarning("QuadrantSpawner trying to look for empty Quadrant. " + availableQuadrants.Count + " remaining, but none remaining that match filter.");
		return Vector3.zero;
	}
	
	private bool IsPosWithinLimits(Pos pos, Pos minPos, Pos maxPos)
	{
		return  pos.x >= minPos.x && pos.x <= maxPos.x && 
				pos.y >= minPos.y && pos.y <= maxPos.y && 
				pos.z >= minPos.z && pos.z <= maxPos.z;
	}
	
	private Vector3 GetRandomPointInQuadrant(Pos pos)
	{
		float x, y, z;
		// Example: size 2, padding 0.25, cell 1 has edges 2 and 4, each inset by 0.5, so x is
		// drawn from 2.5 to 3.5.
		x = Random.Range(getQuadrantEdgeX(pos.x)+(quadrantPaddingX*quadrantSizeX), getQuadrantEdgeX(pos.x+1)-(quadrantPaddingX*quadrantSizeX));
		y = Random.Range(getQuadrantEdgeY(pos.y)+(quadrantPaddingY*quadrantSizeY), getQuadrantEdgeY(pos.y+1)-(quadrantPaddingY*quadrantSizeY));
		z = Random.Range(getQuadrantEdgeZ(pos.z)+(quadrantPaddingZ*quadrantSizeZ), getQuadrantEdgeZ(pos.z+1)-(quadrantPaddingZ*quadrantSizeZ));
		
		return new Vector3(x, y, z);
	}
	
	private float getQuadrantEdgeX(int numX)
	{
		return corner0.x + ((quadrantSizeX) * numX);
	}
	private float getQuadrantEdgeY(int numY)
	{
		return corner0.y + ((quadrantSizeY) * numY);
	}
	private float getQuadrantEdgeZ(int numZ)
	{
		return corner0.z + ((quadrantSizeZ) * numZ);
	}
	
	private void OnDrawGizmosSelected()
	{
		if(lowerLeftFrontCorner == null || upperRightBackCorner == null) return;
		
		UpdateCorners();
		UpdateQuadrantSizes();
		
		Gizmos.color = Color.yellow;
		// For each Z layer, lines run along Y at every X edge and along X at every Y edge; none
		// run along Z.
		for(int i=0; i<=numQuadrantsZ; i++)
		{
			for(int j=0; j<=numQuadrantsX; j++)
			{
				Vector3 start = new Vector3(getQuadrantEdgeX(j), corner0.y, getQuadrantEdgeZ(i));
				Gizmos.DrawLine(start, start + (new Vector3(0, quadrantSizeY, 0) * numQuadrantsY));
			}
			for(int j=0; j<=numQuadrantsY; j++)
			{
				Vector3 start = new Vector3(corner0.x, getQuadrantEdgeY(j), getQuadrantEdgeZ(i));
				Gizmos.DrawLine(start, start + (new Vector3(quadrantSizeX, 0, 0) * numQuadrantsX));
			}
		}
		
		//Debug Quadrant
		if(quadrantPaddingX == 0 && quadrantPaddingY == 0 && quadrantPaddingZ == 0) return;
		// Only cell (0,0,0) is drawn as a sample, since padding is the same for every cell.
		Vector3 center = new Vector3((getQuadrantEdgeX(0)+getQuadrantEdgeX(1))/2, (getQuadrantEdgeY(0)+getQuadrantEdgeY(1))/2, (getQuadrantEdgeZ(0)+getQuadrantEdgeZ(1))/2);
		Vector3 size = new Vector3(quadrantSizeX*(1-(quadrantPaddingX*2)), quadrantSizeY*(1-(quadrantPaddingY*2)), quadrantSizeZ*(1-(quadrantPaddingZ*2)));
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(center, size);
	}
	
	/// <summary>
	/// A class, so null bounds can stand for no filter.
	/// </summary>
	public class Pos
	{
		public int x, y, z;
		
		public Pos(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
