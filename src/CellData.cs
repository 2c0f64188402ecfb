using UnityEngine;
using System;


/// <summary>
/// Describes one cell covered by a placed piece, giving both its position in the overall grid and
/// its position inside the piece.
/// </summary>
[Serializable]
public class CellData  {

		
		public bool isAnchor; // if the world cell is the result of a piece anchor
		public int worldRow;		// row in terms of overall grid
		public int worldCol;		// column in terms of overall grid
		public int localRow;		// row in terms of piece grid
		public int localCol;		// column in terms of piece grid
		public int N;				// segments drawn inside piece, from local row/col
		public int S;				//
		public int E;				//
		public int W;				//
		public int borderType;		//
		public Color tintColor;		// for N S E W borders

		public CellData() {
		
			isAnchor = false;
			// A value of -1 means the cell has not yet been placed in the grid or the piece.
			worldRow = -1;
			worldCol = -1;
			localRow = -1;
			localCol = -1;
			N = 0;
			S = 0;
			E = 0;
			W = 0;
			// White, so the borders show their own colour until a tint is set.
			tintColor = new Color(1.0f,1.0f,1.0f);
			
		}


	}
