/*
 * Spawns copies of a prefab at random points inside a grid of numColumns × numRows cells, at most
 * one per cell, starting from lowerLeftCorner = position + offset. isQuadrantFilled records taken
 * cells until Reset clears it. Awake calls Reset, so the grid is sized from the counts at that
 * time. Each spawn picks a random free cell within optional column and row bounds, then a random
 * point inside it, inset by the padding. The selected-object gizmo draws the grid.
 */
using UnityEngine;

public class QuadrantSpawner2D : MonoBehaviour
{
    private Vector3 lowerLeftCorner;

    public Vector3 offset = Vector3.zero;

    public float quadrantWidth = 10;
    public float quadrantHeight = 5;

    public float quadrantPaddingHorizontal;
    public float quadrantPaddingVertical;

    public int numColumns = 5;
    public int numRows = 5;

    /// <summary>
    /// Indexed [column, row]; raising numColumns or numRows without another Reset leaves it too
    /// small for the new range.
    /// </summary>
    private bool[,] isQuadrantFilled;

    public Transform spawningObject;

    private void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        UpdateLowerLeftCorner();

        isQuadrantFilled = new bool[numColumns, numRows];
    }

    void UpdateLowerLeftCorner()
    {
        // Recomputed on each spawn so the grid follows the object if it has moved.
        if (lowerLeftCorner != transform.position + offset)
        {
            lowerLeftCorner = transform.position + offset;
        }
    }

    public Transform SpawnObject()
    {
        if (spawningObject)
        {
            return SpawnObject(spawningObject);
        }
        Debug.LogWarning("Trying to use QuadrantSpawner to spawn without default Object!");
        return null;
    }

    public Transform SpawnObject(Transform o, int minCol=0, int maxCol=-1, int minRow=0, int maxRow=-1)
    {
        UpdateLowerLeftCorner();

        // Negative bounds mean the full range; upper bounds are exclusive, so the defaults pick
        // columns 0 to numColumns - 1.
        if (maxCol < 0)
        {
            maxCol = numColumns;
        }

        if (maxRow < 0)
        {
            maxRow = numRows;
        }

        // Select a random column and row depending on the parameters provided
        int selectedCol = GetRandomCol(minCol, maxCol);
        int selectedRow = GetRandomRow(minRow, maxRow);

        // If the quadrant is already filled stay within this while loop until a quadrant is found which isnt filled yet
        int breakCount = 0;
        // Picks repeat at random, so with few free cells the search may end after 20 rerolls
        // without finding one.
        while (isQuadrantFilled[selectedCol, selectedRow] && breakCount < 20)
        {
            selectedCol = GetRandomCol(minCol, maxCol);
            selectedRow = GetRandomRow(minRow, maxRow);
            breakCount++;
        }

        if (breakCount == 20)
        {
            Debug.LogWarning("QuadrantSpawner trying to look for empty Quadrant 20 times, nothing found. Possibly all filled?");
            return null;
        }

        // Spawns the object at the desired point and sets the quadrant as filled
        Transform newObject = (Transform)Instantiate(o, GetRandomPointInQuadrant(selectedCol, selectedRow), Quaternion.identity);
        isQuadrantFilled[selectedCol, selectedRow] = true;

        return newObject;
    }

    private int GetRandomCol()
    {
        return Random.Range(0, numColumns);
    }

    private int GetRandomCol(int minCol, int maxCol)
    {
        // Both bounds are clamped to numColumns before Random.Range, whose int overload excludes
        // the upper bound.
        return Random.Range(Mathf.Min(minCol, numColumns), Mathf.Min(maxCol, numColumns));
    }

    private int GetRandomRow()
    {
        return Random.Range(0, numRows);
    }

    private int GetRandomRow(int minRow, int maxRow)
    {
        return Random.Range(Mathf.Min(minRow, numRows), Mathf.Min(maxRow, numRows));
    }

    private float getQuadrantColumnEdge(int col)
    {
        // e.g. corner x 2, quadrantWidth 10, col 3 gives 32; col numColumns gives the grid's right
        // edge.
        return lowerLeftCorner.x + quadrantWidth * col;
    }
    private float getQuadrantRowEdge(int row)
    {
        return lowerLeftCorner.y + quadrantHeight * row;
    }

    private Vector3 GetRandomPointInQuadrant(int col, int row)
    {
        // e.g. a cell spanning x 20 to 30 with padding 1 yields x in 21 to 29; z is always 0,
        // whatever the corner's z.
        float x = Random.Range(getQuadrantColumnEdge(col) + quadrantPaddingHorizontal,
            getQuadrantColumnEdge(col + 1) - quadrantPaddingHorizontal);
        float y = Random.Range(getQuadrantRowEdge(row) + quadrantPaddingVertical,
            getQuadrantRowEdge(row + 1) - quadrantPaddingVertical);
        return new Vector3(x, y, 0);
    }
    
    private void OnDrawGizmosSelected()
    {
        lowerLeftCorner = transform.position + offset;
        Gizmos.color = Color.yellow;

        // Using <= draws numColumns + 1 lines, closing the far border.
        for (int i = 0; i <= numColumns; i++)
        {
            Vector3 start = new Vector3(getQuadrantColumnEdge(i), lowerLeftCorner.y, 0);
            Gizmos.DrawLine(start, start + new Vector3(0, quadrantHeight, 0) * numRows);
        }
        for (int i = 0; i <= numRows; i++)
        {
            Vector3 start = new Vector3(lowerLeftCorner.x, getQuadrantRowEdge(i), 0);
            Gizmos.DrawLine(start, start + new Vector3(quadrantWidth, 0, 0) * numColumns);
        }
    }
}
