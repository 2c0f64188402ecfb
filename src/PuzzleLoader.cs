using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;  // Needed for Lists

/// <summary>
/// Builds pieceList from the text resource "&lt;puzzleBasename&gt;-data" in Awake, then shuffles
/// it, so list order never matches file order.
/// </summary>
public class PuzzleLoader : MonoBehaviour {

	[HideInInspector]
	public int pX, pY;
	
	[HideInInspector]
	public string levelName;
	
	[HideInInspector]
	public List<PieceData> pieceList; // A piece has many cells


	private PieceData tmpPiece;
	
	
	void Awake()
	{
		
		string dataFilename;
		
		// Load the level data file from the basename saved in the LevelProgressControl class
		// object.

		dataFilename = LevelProgressControl.control.puzzleBasename + "-data";
		
		TextAsset puzzleDataAsset = Resources.Load(dataFilename) as TextAsset;
		
		if (puzzleDataAsset != null)
			Debug.Log("puzzleDataAsset loaded");
		else
			Debug.Log("puzzleDataAsset NOT loaded");

		
		pieceList = new List<PieceData>();
		
		using( StringReader reader = new StringReader(puzzleDataAsset.text) )
		{
			string line = "";
		
			// read first line level info 
			// read subsequent piece and cell data in tandem: a set of cell data
			// after a piece... add to piece(s) list
			while((line = reader.ReadLine()) != null)
			{
				Debug.Log("-->" + line);
				string[] col = line.Split(',');
				
				// The first character of the first field picks the record type: l level, p piece,
				// c cell, e end. Other leading characters are ignored, and every line must be
				// non-empty.
				switch (col[0][0] )
				{
				// Level data
				case 'l':
					pX = int.Parse(col[1]);
					pY = int.Parse(col[2]);
					levelName = col[3];
					Debug.Log("Level data " + pX + " " + pY + " " + levelName);
					break;
				// A 'p' line closes the previous piece, so the last piece is only added when an
				// 'e' line follows it.
				case 'p':
					// Save off current piece we're storing cells for
					// Put into pieceList

					if (tmpPiece != null)
					{
						Debug.Log("Num cells in new piece defined " + tmpPiece.cellList.Count);
						pieceList.Add(tmpPiece);
					}
					
					tmpPiece = new PieceData();
					tmpPiece.anchorIndex = int.Parse(col[1]);
					// Column order in the file is col[2] = column, col[3] = row.
					tmpPiece.worldRow = int.Parse(col[3]);
					tmpPiece.worldCol = int.Parse(col[2]);
					tmpPiece.isLocked = System.Convert.ToBoolean(int.Parse(col[4]));
					Debug.Log("Piece data");
					break;
				// Cell lines must follow a 'p' line, since they append to tmpPiece.
				case 'c':
					// Generate cell data based on line we are on 
					// Add to list of cell data 
					CellData tCellData = new CellData();
					
					tCellData.localCol = int.Parse(col[1] );
					tCellData.localRow = int.Parse(col[2] );
					tCellData.N = int.Parse(col[3]);
					tCellData.E = int.Parse(col[4]);
					tCellData.S = int.Parse(col[5]);
					tCellData.W = int.Parse(col[6]);
					// Channels are stored as 0–255 and scaled to 0–1, e.g. 128 gives about 0.502.
					// Alpha is not set here.
					tCellData.tintColor.r = int.Parse(col[7]) / 255.0f;
					tCellData.tintColor.g = int.Parse(col[8]) / 255.0f;
					tCellData.tintColor.b = int.Parse(col[9]) / 255.0f;
					
					// Packs the edges as bits N=8, E=4, S=2, W=1. For example, N=1, E=0, S=1, W=1
					// gives 11. With 0/1 flags the range is 0–15.
					tCellData.borderType = (tCellData.N * 8) + (tCellData.E * 4) + (tCellData.S * 2) + (tCellData.W);
					
					// Add to list of cells for current piece
					tmpPiece.cellList.Add(tCellData);
					Debug.Log("Cell data");
					break;
				case 'e':
					// Save off current piece we're storing cells for
					// Put into pieceList
					if (tmpPiece != null) 
					{
						Debug.Log("Num cells in new piece defined " + tmpPiece.cellList.Count);
						pieceList.Add(tmpPiece);
					}
					Debug.Log("End data");
					break;
				}
			}
			Debug.Log("Error preparing puzzle data OR end of data");
		}
		
		Debug.Log ("Num pieces defined " + pieceList.Count);
		for (int k = 0;k < pieceList.Count;k++)
		{
			for (int j = 0;j < pieceList[k].cellList.Count;j++)
			{
				Debug.Log("Piece " + k + " Cell data " + j + " " + pieceList[k].cellList[j].localCol + " " + pieceList[k].cellList[j].localRow);
			}
		}

		/* Shuffle the pieces */
		ShuffleListHelper.Shuffle(pieceList);


	}
	
}

public static class ShuffleListHelper
{
	/// <summary>
	/// Fisher–Yates shuffle in place. Lists of 0 or 1 items are left unchanged.
	/// </summary>
	public static void Shuffle<T> (this IList<T> list)
	{
		System.Random rng = new System.Random ();
		int n = list.Count;
		while (n > 1)
		{
			n--;
			// k ranges over 0..n inclusive, so an item may stay where it is.
			int k = rng.Next (n + 1);
			T value = list [k];
			list [k] = list [n];
			list [n] = value;
		}
	}
	
}
