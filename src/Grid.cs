using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Flat list of rows by columns cells, row-major with row 0 at the bottom, mapped to world space
/// through the origin offsets.
/// </summary>
public class Grid {

	public List<GridCell> CellList;
	/// <summary>
	/// Both values are sentinels held in m_userData; every cell starts as CELL_OUTPUZZ.
	/// </summary>
	public static int CELL_INPUZZ = 77; // empty cell with no borders from soln space
	public static int CELL_OUTPUZZ = 88; // empty cell outside the soln space

	public float gridWidth, gridHeight;  // in world units/meters
	
	public float domainMinX, domainMaxX;  // should not be needed for most games
	
	public float domainMinY, domainMaxY;  // should not be needed for most games

	public float originOffsetX, originOffsetY;  // the origin's spatial offset from the (0,0) center of the grid

	public int gridRows, gridCols, numCells; // total number of rows columns and cells in grid

	private float cellWidth, cellHeight;  // width and height of each cell in the grid
	private float cellWidthRecipricol, cellHeightRecipricol;  // used to shortcut divisions

	// Use this for initialization
	public Grid (float width, float height, float offsetX, float offsetY, int cols, int rows, float domMinX, float domMaxX, float domMinY, float domMaxY) {

		gridWidth = width;
		gridHeight = height;

		domainMinX = domMinX;
		domainMaxX = domMaxX;

		domainMinY = domMinY;
		domainMaxY = domMaxY;

		gridCols = cols;
		gridRows = rows;

		numCells = cols*rows;

		// Zero rows or columns give a divide by zero here and in the reciprocals below.
		cellWidth = gridWidth/gridCols;
		cellHeight = gridHeight/gridRows;

		cellWidthRecipricol = 1.0f/cellWidth;
		cellHeightRecipricol = 1.0f/cellHeight;

		originOffsetX = offsetX;
		originOffsetY = offsetY;

		CellList = new List<GridCell> (numCells);

		for (int i=0; i<numCells; i++) {
			
			GridCell thisCell = new GridCell();
			thisCell.m_index = i;
			thisCell.m_rowIndex = ComputeGridRowFromIndex(i);
			thisCell.m_colIndex = ComputeGridColFromIndex(i);
			thisCell.m_cellWidth = cellWidth;
			thisCell.m_cellHeight = cellHeight;
			// Centres are measured from the grid's lower-left corner and then shifted by the
			// offset; for example, width 1 at column 2 with offset 2.5 gives 0.
			thisCell.m_centreX =  (cellWidth*thisCell.m_colIndex + cellWidth/2.0f) - originOffsetX;
			thisCell.m_centreY =  (cellHeight*thisCell.m_rowIndex + cellHeight/2.0f) - originOffsetY;
			thisCell.m_userData = CELL_OUTPUZZ;
			thisCell.m_isInSoln = false;
			CellList.Add(thisCell);

		}

	}

	// arguments are in grid space eg 0..4,0..3 start bottom left corner of PIP grid (LEVE)
	public int ComputeGridColFromCoord(int xValue)
	{
		
		// The integer form rounds the offset and treats the argument as whole cells, ignoring the
		// cell size.
		return xValue + Mathf.RoundToInt(originOffsetX);

	}

	public int ComputeGridRowFromCoord( int yValue)
	{	
		
		return yValue + Mathf.RoundToInt(originOffsetY);
		
	}


	// arguments are in grid space
	public int ComputeGridColFromCoord(float xValue)
	{
		
		// The float form scales by the cell size, and the cast truncates towards zero, so points
		// just left of the origin map to column 0 rather than -1.
		return (int)((xValue + originOffsetX)*cellWidthRecipricol); 

	}
	
	public int ComputeGridRowFromCoord( float yValue)
	{	
		
		return (int) ((yValue + originOffsetY)*cellHeightRecipricol);
		
	}


	// argument(s) are row and col from grid space
	public int ComputeGridIndexFromRowCol( int row, int col)
	{
		
		// No bounds check is made; an out-of-range column wraps into the neighbouring row.
		return row*gridCols + col;
		
	}

	// some static conversion from XY point (or world point) from grid space
	public int ComputeGridIndexFromCoord( float xValue, float yValue)
	{
		
		// Each axis is cast to int separately before combining, so the row is whole before it is
		// multiplied by gridCols.
		return (int)((yValue + originOffsetY)*cellHeightRecipricol)*gridCols 
			+ (int)((xValue + originOffsetX)*cellWidthRecipricol);  // note walrus nested cast intepreter error care, google it

	}

	  // some static conversion from XY point (or world point) from grid space
	public int ComputeGridIndexFromCoord( int xValue, int yValue)
	{
		
	
	  	return (yValue + Mathf.RoundToInt(originOffsetY)) * gridCols 
		+ (xValue + Mathf.RoundToInt(originOffsetX));

	}

	public int ComputeGridColFromIndex( int cellIndex)
	{	
		
		return cellIndex % gridCols;
		
	}
	
	public int ComputeGridRowFromIndex( int cellIndex)
	{	
		
		return cellIndex/gridCols;
		
	}

	// some handly accessors since you cant expose the CellData for direct indexing
	public void SetCellUserData(int index, int data) {

		CellList[index].m_userData = data;
	}
	
	public int GetCellUserData(int index) { 

		return CellList[index].m_userData; 

	}

	public void SetSolnCell(int index, bool isSoln) {
		
		CellList[index].m_isInSoln = isSoln;
	}
	
	public bool IsSolnCell(int index) { 
		
		// Out-of-range indices count as not in the solution, which lets the outline check read
		// past the edges.
		if (index < 0 || index>=CellList.Count)
			return false;
		
		return CellList[index].m_isInSoln; 
		
	}

	// this is to test surroundings. It does not matter if the proposed row column at this index is not in the soln space because
	// this function is called only if the flags are not 15. In other words we do not need to worry if this flag is diabled because the
	// cell is not in the soln space
	public int GetCellOutlineFlags(int index) {
		
		int col = ComputeGridColFromIndex(index);
		int row = ComputeGridRowFromIndex(index);

		// Column is computed modulo gridCols, so for a non-negative index only the row check can
		// fail.
		if (col < 0 || col >= gridCols) return -1; // invalid
		if (row < 0 || row >= gridRows) return -1; // invalid

		int outlineFlags = 0; // means it's disabled

		if (row+1 < gridRows) { // check north

			int thisIndex = ComputeGridIndexFromRowCol (row+1,col); // look north
			if (!IsSolnCell(thisIndex)) // if this guy is not part of the puzzle's soln space, turn on the outline flag
				outlineFlags += 8;

		} else 
			outlineFlags += 8; // turn on the flag outright if grid boundary

		if (col+1 < gridCols) { // check east

			int thisIndex = ComputeGridIndexFromRowCol (row,col+1); // look east
			if (!IsSolnCell(thisIndex)) // if this guy is not part of the puzzle's soln space, turn on the outline flag
				outlineFlags += 4;
			
		} else 
			outlineFlags += 4; // turn on the flag outright if grid boundary
		
		if (row-1 >= 0) { // check south

			int thisIndex = ComputeGridIndexFromRowCol (row-1,col); // look south
			if (!IsSolnCell(thisIndex)) // if this guy is not part of the puzzle's soln space, turn on the outline flag
				outlineFlags += 2;
				
		} else 
			outlineFlags += 2; // turn on the flag outright if grid boundary
		
		if (col-1 >= 0) { // check west

			int thisIndex = ComputeGridIndexFromRowCol (row,col-1); // look west
			if (!IsSolnCell(thisIndex)) // if this guy is not part of the puzzle's soln space, turn on the outline flag
				outlineFlags += 1;

		} else 
			outlineFlags += 1; // turn on the flag outright if grid boundary

		// Example: a cell whose only solution neighbour lies to the east collects 8+2+1=11 and
		// returns 4.
		return (15 - outlineFlags);
		
	}
	
	public void Print() { // some diagnostics
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		// Rows are printed top-down so that the output matches the on-screen layout with row 0 at
		// the bottom.
		for (int row=gridRows-1;row>=0; row--) {
			
			for (int col=0; col<gridCols; col++) {
				
				
				int thisIndex = ComputeGridIndexFromRowCol(row,col);
				int thisListVal = CellList[thisIndex].m_userData;
				// The two-digit format keeps the columns aligned; -1 and three-digit values widen
				// the output.
				string thisStr = thisListVal.ToString("00");
				sb.Append(thisStr + " ");
				
			}
			
			sb.Append("\n");
			
		}
		
		Debug.Log ("VGRID:\n" + sb.ToString());

	}

}
