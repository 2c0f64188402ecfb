using UnityEngine;

/// <summary>
/// trayIndex and pieceIndex stay -1 until a tray slot and piece are assigned.
/// </summary>
public class PieceScript : MonoBehaviour {

	public enum PieceState {
		PIECE_IN_TRAY, PIECE_SELECTED, PIECE_ON_GRID
	}

	[HideInInspector]
	public PieceState pieceState;

	[HideInInspector]
	public bool isCorrect;
	
	/*	Data about tray matrix setup	*/
	[HideInInspector]
	public int trayIndex = -1;
	[HideInInspector]
	public int pieceIndex = -1;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
} // PieceScript
