/// <summary>
/// Holds one grid cell's index, row, column, centre, size, solution flag and integer tag, with -1
/// marking values not yet assigned.
/// </summary>
public class GridCell {

	public bool m_isInSoln;

	public int m_index; // 0..gridZ-1
	public int m_rowIndex, m_colIndex; // row and column indexes from the grid
	public int m_userData;
	public float m_centreX, m_centreY;
	public float m_cellWidth, m_cellHeight;

	public GridCell() { 

		m_isInSoln = false;
		m_index = -1; 
		m_rowIndex = -1;
		m_colIndex = -1;
		m_userData = -1; 
		m_centreX=0.0f; 
		m_centreY=0.0f;
		m_cellWidth=1;
		m_cellHeight=1;

	}		
}
