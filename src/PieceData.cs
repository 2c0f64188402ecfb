using System.Collections.Generic;


/// <summary>
/// -1 marks an unplaced piece. Reset restores the constructor state.
/// </summary>
public class PieceData {
	//	weakest anchor index on grid
	public int anchorIndex;
	//	piece world row/col
	public int worldRow;
	public int worldCol;
	//	flag to say if cannot be moved any more
	public bool isLocked;
	//	list of active grid cells, eJigWorldCell types
	//	worldRow/worldCol/worldIndex
	public List<CellData> cellList;
	
	public PieceData() {
		anchorIndex = -1;
		worldRow = -1;
		worldCol = -1;
		
		isLocked = false;
		cellList = new List<CellData>();
	} //	PieceData()
	
	
	public void Reset() {
		anchorIndex = -1;
		worldRow = -1;
		worldCol = -1;
		
		isLocked = false;
		// Clear keeps the same list object, so other holders of cellList see it empty.
		cellList.Clear();
		
	} //	Reset()

} // PieceData
