/*
 * Runs one puzzle scene from setup to completion. Awake turns the PuzzleLoader's piece list into
 * piece and outline objects, marks the solution cells in a Grid, and moves unlocked pieces into
 * tray slots. Update reads mouse or touch input: it lifts a piece from the tray by distance or
 * from the board by raycast, drags it, and on release sends it back to the tray or snaps it to
 * whole grid units. Snapping and scaling run over several frames through shared flags, and the
 * occupancy test against the grid's user data only runs once they settle. When every piece sits at
 * its solution cell, progress, stars and play time are saved and a completion coroutine plays,
 * while dialogs set suspendInteraction to block board input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class MainLogic : MonoBehaviour
{
    /// <summary>
    /// Sent as the app_id query parameter of the share dialog URL that ShareToFacebook assembles.
    /// </summary>
    private const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
    private const string FACEBOOK_URL = "http://www.facebook.com/dialog/feed";

    /// <summary>
    /// Scene references set in the Inspector. Awake hides the timer, moves and attempt texts at
    /// zero alpha and CompletionSchedule fades them back in.
    /// </summary>
    public Text guiTimerText;
    public GUIText piecesOkText;
    public Text movesText;
    public Text goesText;
    public Text titleText;
    public Text hintNumText;
    public Text clearedText;
    public UnityEngine.UI.Button hintButton;
    public UnityEngine.UI.Button backButton;
    public GameObject dialogAreYouSure;
    public GameObject dialogAdvertHint;
    public GameObject dialogPremiumHint;
    public GameObject dialogSuggestHint;
    public GameObject dialogGel;
    public GameObject completeSprite;
    public GameObject dialogComplete;
    public GameObject emoticonSprite;
    public ParticleSystem particlesDrag;
    public ParticleSystem particlesCascade;
    public ParticleSystem particlesPlacePiece;
    /// <summary>
    /// Added to the drag position every frame: touchYOffset when the piece was lifted from the
    /// tray, zero when it was lifted from the board.
    /// </summary>
    private float appliedTouchYOffset;
    /// <summary>
    /// Piece position minus touch position, taken when a board piece is picked up, so the piece
    /// keeps its grip point instead of jumping to the finger. It is zero for tray pickups.
    /// </summary>
    private Vector2 pickupAnchorOffset;

    /// <summary>
    /// PLAYING advances the timer. COMPLETE_SEQUENCE blocks all input while CompletionSchedule
    /// runs. COMPLETE makes the next tap leave the scene. Numbering starts at 1.
    /// </summary>
    public enum PuzzleState
    {
        /// <summary>
        /// Default state at scene start, and the only state in which the completion check can start
        /// the completion sequence.
        /// </summary>
        PUZZLE_PLAYING = 1,
        PUZZLE_PAUSED,
        PUZZLE_COMPLETE_SEQUENCE,
        PUZZLE_COMPLETE,
    }

    /// <summary>
    /// Moves only forward, from PLAYING to COMPLETE_SEQUENCE and then to COMPLETE. No code in this
    /// class returns it to PLAYING.
    /// </summary>
    private PuzzleState puzzleState = PuzzleState.PUZZLE_PLAYING;

    /// <summary>
    /// Local scale of a piece resting in a tray slot. It is also the base of the SCALE_UP sine
    /// curve and the target of the SCALE_DOWN approach.
    /// </summary>
    public float trayPieceScale = 0.25f;

    /// <summary>
    /// The bound checks in this class read solnGrid.gridCols and solnGrid.gridRows rather than
    /// these Inspector values.
    /// </summary>
    public int gridCols = 9;
    public int gridRows = 11;

    /// <summary>
    /// Largest world distance from a touch to a tray piece's centre that still counts as picking
    /// that piece up.
    /// </summary>
    public float trayTouchThreshold = 2f;
    /// <summary>
    /// Applied only to pickups from the tray, and added again on every drag frame while the piece
    /// is held.
    /// </summary>
    public float touchYOffset = 1f; // nudge the pick up point up so that its more visible to the player
    /// <summary>
    /// True while a hint strobe or the solution reveal runs. While it is true, new pickups and the
    /// hint button are ignored.
    /// </summary>
    private bool isHinting = false;
    /// <summary>
    /// Indices of misplaced board pieces, filled by RevealHints and cleared by HintSchedule once
    /// the strobe ends.
    /// </summary>
    [HideInInspector]
    public List<int> hintIndexList;

    /// <summary>
    /// Overwritten in Awake from the shared hint pot. It is decremented together with that pot
    /// whenever a hint is spent.
    /// </summary>
    public int numHints = 2;
    public int hintHourBlock = -1;

    /// <summary>
    /// Width, in moves above the piece count, of each star band in CalculateStarsWon.
    /// </summary>
    public int starAwardIncrement = 5;

    public Button shareViaFBButton;
    public GUIText debugText;

    public Sprite[] hintCountSprites;   // switchable sprite table for hint button

    /// <summary>
    /// Moves from NONE to HELD on pickup, then to ENDING on release until scaling and snapping
    /// settle, then back to NONE. The completion check only runs in NONE.
    /// </summary>
    public enum DragInputState
    {
        DRAG_NONE = 0,
        DRAG_HELD,
        DRAG_ENDING
    }

    // private variables
    private GameObject[] piecesArray;
    private GameObject[] piecesArrayBG;
    /// <summary>
    /// Tray slots taken from the scene and sorted by name. PieceScript.trayIndex indexes this array
    /// and is -1 when the piece is not in the tray.
    /// </summary>
    private GameObject[] trayPosArray;
    private GameObject trayDivider;
    /// <summary>
    /// Parallel to piecesArray, so entry i is the script on piece i, and its pieceIndex is also i.
    /// </summary>
    private PieceScript[] pieceScriptsArray;

    /// <summary>
    /// The piece being dragged or still settling. While it is non-null, new pickups, the hint
    /// button and the back button are refused.
    /// </summary>
    private GameObject selectedPiece;
    /// <summary>
    /// Translucent copy of the selected piece that shows the rounded cell it would land on. It is
    /// destroyed when the piece finishes settling.
    /// </summary>
    private GameObject shadowPiece;

    /// <summary>
    /// Pool of tap effects used round-robin. ghostIndex wraps modulo the pool length, so with four
    /// ghosts the order runs 0, 1, 2, 3, 0.
    /// </summary>
    private GameObject[] ghostPiecesArray;
    private int ghostIndex = 0;

    /// <summary>
    /// Pool of ERROR_OV_POOL_SZ overlays. EnableErrorOverlays uses one per child of the selected
    /// piece, so it expects a piece to have no more children than the pool holds.
    /// </summary>
    private GameObject[] errorOverlayArray;
    private GameObject[] emptyStarsArray;
    private GameObject[] fullStarsArray;

    /// <summary>
    /// Update plays entries 0, 1 and 2, so at least three objects tagged butterfly must be in the
    /// scene.
    /// </summary>
    GameObject[] butterfliesArray;

    /// <summary>
    /// scaleTime is in degrees for the SCALE_UP sine curve. scaleRef is the target scale, scaleCurr
    /// the scale applied each frame, and scaleGain the proportional gain of SCALE_DOWN.
    /// </summary>
    float scaleTime = 0;
    float scaleRef = 0.25f;
    float scaleCurr = 0.25f;
    public float scaleGain = 15f;

    public enum ScaleState
    {
        SCALE_UP = 0,
        SCALE_DOWN = 1
    }

    /// <summary>
    /// Picks which of the two scale animations Update runs while isScaling is true.
    /// </summary>
    ScaleState scaleState;

    /// <summary>
    /// Target position of the current snap. For a tray drop it is the slot position, and for a
    /// board drop it is the release point rounded to whole units.
    /// </summary>
    float snapRefX = 0;
    float snapRefY = 0;
    /// <summary>
    /// Fraction of the remaining distance covered per second of frame time, so the snap slows down
    /// as it closes in.
    /// </summary>
    public float snapGain = 15f;

    /// <summary>
    /// Only one of these two flags is set per release. Either one keeps the piece in DRAG_ENDING
    /// until the snap finishes.
    /// </summary>
    bool isSnappingToGrid = false;
    bool isSnappingToTray = false;

    /// <summary>
    /// True while scaleCurr is still being driven toward its target. The settle step in Update
    /// waits for it to clear.
    /// </summary>
    bool isScaling = false;
    DragInputState dragInputState = DragInputState.DRAG_NONE;

    /// <summary>
    /// Seconds spent in PLAYING. It stops growing once the completion sequence starts.
    /// </summary>
    float timer = 0;

    /// <summary>
    /// Recomputed only while no drag is active, so the OK label can lag during a drag.
    /// </summary>
    int piecesOkCount = 0;
    /// <summary>
    /// Counts drops onto the board only; drops back into the tray are not counted.
    /// </summary>
    int numMoves = 0;

    /// <summary>
    /// Set when a piece is released over the board, so the settle step runs the occupancy test once
    /// the snap has finished.
    /// </summary>
    bool testPieceOverlap = false;
    /// <summary>
    /// Set true when a placement test finds an overlap, and cleared when a nudge succeeds or the
    /// piece settles. While it is true, lifting the piece off the board skips clearing grid cells,
    /// because the piece never wrote any.
    /// </summary>
    bool flagSelectedPiece = false;

    // assume y down
    private readonly Vector2[] nudgeOffsetArray = new []{ 
        new Vector2(1,0), new Vector2(1,-1), new Vector2(0,-1), new Vector2(-1,-1), 
        new Vector2(-1,0), new Vector2(-1,1), new Vector2(0,1), new Vector2(1,1), 
        new Vector2(2,1), new Vector2(2,0), new Vector2(2,-1), new Vector2(2,-2), 
        new Vector2(1,-2), new Vector2(0,-2), new Vector2(-1,-2), new Vector2(-2,-2), 
        new Vector2(-2,-1), new Vector2(-2,0), new Vector2(-2,1), new Vector2(-2,2), 
        new Vector2(-1,2), new Vector2(0,2), new Vector2(1,2), new Vector2(2,2)
    };
    /// <summary>
    /// Number of error overlay objects created in Awake.
    /// </summary>
    readonly int ERROR_OV_POOL_SZ = 16;


    /// <summary>
    /// Set while a dialog or the solution reveal is on screen. Update returns early for presses,
    /// drags and releases while it is true.
    /// </summary>
    bool suspendInteraction;
    /// <summary>
    /// True while the pointer is over the share button, so a tap on it does not also take the
    /// finished-puzzle path back out of the scene.
    /// </summary>
    bool isSocialSharing;


    /// <summary>
    /// Holds two layers per cell: whether the cell belongs to the solution, and user data that is
    /// CELL_INPUZZ, CELL_OUTPUZZ or the index of a piece covering it.
    /// </summary>
    Grid solnGrid;
    PuzzleLoader puzzleLoader;



	/// <summary>
	/// Builds the whole board once. Solution cells are marked first, then pieces and outlines are
	/// created, then unlocked pieces move to the tray and locked pieces claim their cells. Scene
	/// lookups and UI state come last.
	/// </summary>
	void Awake()
	{
        // load prefabs
        GameObject pieceContainerPrefab = (GameObject)Resources.Load("Prefabs/Piece-Prefab");
        GameObject pieceContainerBGPrefab = (GameObject)Resources.Load("Prefabs/PieceBG-Prefab");

        // Cell prefabs 0 to 15, picked by each cell's borderType in the creation loop below.
        GameObject cell0Prefab = (GameObject)Resources.Load("Prefabs/cell0-prefab");
        GameObject cell1Prefab = (GameObject)Resources.Load("Prefabs/cell1-prefab");
        GameObject cell2Prefab = (GameObject)Resources.Load("Prefabs/cell2-prefab");
        GameObject cell3Prefab = (GameObject)Resources.Load("Prefabs/cell3-prefab");
        GameObject cell4Prefab = (GameObject)Resources.Load("Prefabs/cell4-prefab");
        GameObject cell5Prefab = (GameObject)Resources.Load("Prefabs/cell5-prefab");
        GameObject cell6Prefab = (GameObject)Resources.Load("Prefabs/cell6-prefab");
        GameObject cell7Prefab = (GameObject)Resources.Load("Prefabs/cell7-prefab");
        GameObject cell8Prefab = (GameObject)Resources.Load("Prefabs/cell8-prefab");
        GameObject cell9Prefab = (GameObject)Resources.Load("Prefabs/cell9-prefab");
        GameObject cell10Prefab = (GameObject)Resources.Load("Prefabs/cell10-prefab");
        GameObject cell11Prefab = (GameObject)Resources.Load("Prefabs/cell11-prefab");
        GameObject cell12Prefab = (GameObject)Resources.Load("Prefabs/cell12-prefab");
        GameObject cell13Prefab = (GameObject)Resources.Load("Prefabs/cell13-prefab");
        GameObject cell14Prefab = (GameObject)Resources.Load("Prefabs/cell14-prefab");
        GameObject cell15Prefab = (GameObject)Resources.Load("Prefabs/cell15-prefab");

        // Outline prefabs 0 to 15, picked by the grid's outline flags for each cell.
        GameObject cellBG0Prefab = (GameObject)Resources.Load("Prefabs/cell0-bg-prefab");
        GameObject cellBG1Prefab = (GameObject)Resources.Load("Prefabs/cell1-bg-prefab");
        GameObject cellBG2Prefab = (GameObject)Resources.Load("Prefabs/cell2-bg-prefab");
        GameObject cellBG3Prefab = (GameObject)Resources.Load("Prefabs/cell3-bg-prefab");
        GameObject cellBG4Prefab = (GameObject)Resources.Load("Prefabs/cell4-bg-prefab");
        GameObject cellBG5Prefab = (GameObject)Resources.Load("Prefabs/cell5-bg-prefab");
        GameObject cellBG6Prefab = (GameObject)Resources.Load("Prefabs/cell6-bg-prefab");
        GameObject cellBG7Prefab = (GameObject)Resources.Load("Prefabs/cell7-bg-prefab");
        GameObject cellBG8Prefab = (GameObject)Resources.Load("Prefabs/cell8-bg-prefab");
        GameObject cellBG9Prefab = (GameObject)Resources.Load("Prefabs/cell9-bg-prefab");
        GameObject cellBG10Prefab = (GameObject)Resources.Load("Prefabs/cell10-bg-prefab");
        GameObject cellBG11Prefab = (GameObject)Resources.Load("Prefabs/cell11-bg-prefab");
        GameObject cellBG12Prefab = (GameObject)Resources.Load("Prefabs/cell12-bg-prefab");
        GameObject cellBG13Prefab = (GameObject)Resources.Load("Prefabs/cell13-bg-prefab");
        GameObject cellBG14Prefab = (GameObject)Resources.Load("Prefabs/cell14-bg-prefab");
        GameObject cellBG15Prefab = (GameObject)Resources.Load("Prefabs/cell15-bg-prefab");

        // Must sit on the same GameObject. Every later step reads its piece list, level name and
        // dimensions.
        puzzleLoader = GetComponent<PuzzleLoader>();

        // Built from the loader's pX and pY. The originOffsetX and originOffsetY read back from it
        // convert between a piece's world column and row and its scene position.
        solnGrid = new Grid(puzzleLoader.pX, puzzleLoader.pY, 
                            puzzleLoader.pX/2, puzzleLoader.pY/2, 
                            puzzleLoader.pX, puzzleLoader.pY, 
                            0,puzzleLoader.pX, 0, puzzleLoader.pY);

        Debug.Log("offsetX " + solnGrid.originOffsetX + " offsetY " + solnGrid.originOffsetY);

        // Both start at tray scale, because unlocked pieces begin in the tray.
        scaleRef = trayPieceScale;
        scaleCurr = trayPieceScale;

        // populate grid with cells
        for (int i = 0; i < puzzleLoader.pieceList.Count; i++)
        {
            // Marks every cell that any piece covers at its solution position. This finishes for
            // all pieces before the next loop queries outline flags, so each query sees the full
            // solution whatever order the pieces come in.
            for (int j = 0; j < puzzleLoader.pieceList[i].cellList.Count; j++)
            {
                Vector3 localCell = new Vector3(puzzleLoader.pieceList[i].cellList[j].localCol, 
                                                puzzleLoader.pieceList[i].cellList[j].localRow, 
                                                0);

                // Scene coordinate of the cell. For example, worldCol 6, originOffsetX 4 and
                // localCol 1 give 3. It is rounded before the index lookup.
                float globalCol = puzzleLoader.pieceList[i].worldCol - solnGrid.originOffsetX + localCell.x;
                float globalRow = puzzleLoader.pieceList[i].worldRow - solnGrid.originOffsetY + localCell.y;
                int cellIdx = solnGrid.ComputeGridIndexFromCoord(Mathf.RoundToInt(globalCol), 
                                                                 Mathf.RoundToInt(globalRow));

                solnGrid.SetSolnCell(cellIdx, true);
            }
        }

        // populate with pieces
        for (int i = 0; i < puzzleLoader.pieceList.Count; i++)
        {
            // Piece and outline roots are created at the scene origin and moved only after their
            // cells are parented. A cell instantiated at localCell therefore ends with exactly
            // that local position.
            Vector3 localOffset = new Vector3(0, 0, 0);
            GameObject go = Instantiate(pieceContainerPrefab, localOffset, Quaternion.identity) as GameObject;
            // Zero-padded to two digits so that sorting by name in the piece lookup below keeps
            // creation order. "Piece_02" sorts before "Piece_10", whereas "Piece_2" would sort
            // after it. This holds for up to 100 pieces.
            go.name = "Piece_" + string.Format("{0:00}", i);
            go.tag = "pieces";
            GameObject bg = Instantiate(pieceContainerBGPrefab, localOffset, Quaternion.identity) as GameObject;
            bg.name = "PieceBG_" + i;
            // Outline roots are never looked up by tag and sorted in this class, so their names
            // are not padded.
            bg.tag = "piecesBG";

            for (int j = 0; j < puzzleLoader.pieceList[i].cellList.Count; j++)
            {
                Vector3 localCell = new Vector3(puzzleLoader.pieceList[i].cellList[j].localCol, 
                                                puzzleLoader.pieceList[i].cellList[j].localRow, 
                                                0);
                Debug.Log("local x y " + puzzleLoader.pieceList[i].cellList[j].localCol + " " + puzzleLoader.pieceList[i].cellList[j].localRow  );

                Debug.Log("Cell Border Type " + puzzleLoader.pieceList[i].cellList[j].borderType);
                // Only an initial value. Every branch of the switch replaces it with a new
                // instance.
                GameObject sprite = cell0Prefab;
                // borderType 0 to 15 picks the matching prefab. Any other value falls back to
                // prefab 15.
                switch(puzzleLoader.pieceList[i].cellList[j].borderType)
                {
                case 0:
                    sprite = Instantiate(cell0Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 1:
                    sprite = Instantiate(cell1Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 2:
                    sprite = Instantiate(cell2Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 3:
                    sprite = Instantiate(cell3Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 4:
                    sprite = Instantiate(cell4Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 5:
                    sprite = Instantiate(cell5Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 6:
                    sprite = Instantiate(cell6Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 7:
                    sprite = Instantiate(cell7Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 8:
                    sprite = Instantiate(cell8Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 9:
                    sprite = Instantiate(cell9Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 10:
                    sprite = Instantiate(cell10Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 11:
                    sprite = Instantiate(cell11Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 12:
                    sprite = Instantiate(cell12Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 13:
                    sprite = Instantiate(cell13Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 14:
                    sprite = Instantiate(cell14Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 15:
                    sprite = Instantiate(cell15Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                default:
                    sprite = Instantiate(cell15Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                }
                sprite.name = "Cell_" + i + "_" + j;
                // Reading material creates a per-renderer material copy, so each cell can carry
                // its own tint.
                sprite.GetComponent<Renderer>().material.color = puzzleLoader.pieceList[i].cellList[j].tintColor;
                // Parented while the root is still at the origin, so the world position set at
                // instantiation becomes the local offset.
                sprite.transform.parent = go.transform;

                float globalCol = puzzleLoader.pieceList[i].worldCol - solnGrid.originOffsetX + localCell.x;
                float globalRow = puzzleLoader.pieceList[i].worldRow - solnGrid.originOffsetY + localCell.y;
                int cellIdx = solnGrid.ComputeGridIndexFromCoord(Mathf.RoundToInt(globalCol), 
                                                                 Mathf.RoundToInt(globalRow));
                // Starts the covered cell as free solution space. Unlocked pieces still in the
                // tray never write their index over it.
                solnGrid.SetCellUserData(cellIdx, Grid.CELL_INPUZZ);

                sprite = cellBG0Prefab;
                // The outline shape comes from the grid rather than the piece. Values 0 to 15 map
                // to outline prefabs, and anything else uses prefab 15.
                int oflags = solnGrid.GetCellOutlineFlags(cellIdx);
                switch(oflags)
                {
                case 0:
                    sprite = Instantiate(cellBG0Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 1:
                    sprite = Instantiate(cellBG1Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 2:
                    sprite = Instantiate(cellBG2Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 3:
                    sprite = Instantiate(cellBG3Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 4:
                    sprite = Instantiate(cellBG4Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 5:
                    sprite = Instantiate(cellBG5Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 6:
                    sprite = Instantiate(cellBG6Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 7:
                    sprite = Instantiate(cellBG7Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 8:
                    sprite = Instantiate(cellBG8Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 9:
                    sprite = Instantiate(cellBG9Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 10:
                    sprite = Instantiate(cellBG10Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 11:
                    sprite = Instantiate(cellBG11Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 12:
                    sprite = Instantiate(cellBG12Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 13:
                    sprite = Instantiate(cellBG13Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 14:
                    sprite = Instantiate(cellBG14Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                case 15:
                    sprite = Instantiate(cellBG15Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                default:
                    sprite = Instantiate(cellBG15Prefab, localCell, Quaternion.identity) as GameObject;
                    break;
                }
                sprite.name = "CellBG_" + i + "_" + j;
                sprite.transform.parent = bg.transform;
            }

            // Moves the piece and its outline to the solution position. The outline stays there,
            // while the piece may be moved into the tray below.
            go.transform.position = new Vector3(puzzleLoader.pieceList[i].worldCol - solnGrid.originOffsetX, 
                                                puzzleLoader.pieceList[i].worldRow - solnGrid.originOffsetY, 
                                                0);
            bg.transform.position = new Vector3(puzzleLoader.pieceList[i].worldCol - solnGrid.originOffsetX,
                                                puzzleLoader.pieceList[i].worldRow - solnGrid.originOffsetY,
                                                0);

        }

        // Sorted by name so that index i here matches pieceList index i. Every lookup that pairs
        // the two arrays depends on the padded names.
        piecesArray = GameObject.FindGameObjectsWithTag("pieces")
                  .OrderBy(go =>go.name).ToArray();
        
        // Slots come from the scene, and sorting by name fixes which slot the first free-slot
        // search tries first.
        trayPosArray = GameObject.FindGameObjectsWithTag("traypoints")
                  .OrderBy(go => go.name).ToArray();
        
        Debug.Log("piecesArray " + piecesArray.Length + " pieces");
        Debug.Log("trayPosArray " + trayPosArray.Length + " traypoints");

        pieceScriptsArray = new PieceScript[piecesArray.Length];
        for (int i = 0; i < piecesArray.Length; i++)
        {
            pieceScriptsArray[i] = piecesArray[i].GetComponent<PieceScript>();
            // Makes each piece's own index available to code holding only the GameObject, such as
            // the raycast pickup.
            pieceScriptsArray[i].pieceIndex = i;
        }

        trayDivider = GameObject.FindGameObjectWithTag("traydivide");

        // shifting to tray positions
        for (int i = 0; i < piecesArray.Length; i++)
        {
            // Locked pieces stay at their solution position and never enter the tray; there they
            // claim their grid cells as placed pieces do.
            if(puzzleLoader.pieceList[i].isLocked == false)
            {
                // Takes the lowest free slot. If the slots run out, the piece stays at its
                // solution position at full size and keeps its PieceScript trayIndex as it is.
                PlacePieceInTray(i);
            }
            else
            {
                // Writes the locked piece's index into its cells, so the occupancy test treats
                // them as taken.
                UpdatePieceSolutionGridData(i, pieceScriptsArray[i].pieceIndex);
            }
        }

        // Ghost effects are found by tag, unsorted, and cycled in whatever order the lookup
        // returns.
        ghostPiecesArray = GameObject.FindGameObjectsWithTag("ghostpiece"); // not available untill game run

        GameObject cellFillPrefab = (GameObject)Resources.Load("Prefabs/cell-diag-fill");
        Vector3 cellOffset = new Vector3(0, 0, 0);
        // Overlays are all created at the origin with their renderers as the prefab sets them.
        // DisableErrorOverlays switches every one off on the next press that starts with a piece
        // selected.
        errorOverlayArray = new GameObject[ERROR_OV_POOL_SZ];
        for (int i = 0; i < ERROR_OV_POOL_SZ; i++)
        {
            errorOverlayArray[i] = Instantiate(cellFillPrefab, cellOffset, Quaternion.identity) as GameObject;
            errorOverlayArray[i].name = "cell_diag_fill" + i;
        }

        // Sorted by name so that stars 0, 1 and 2 light up in order in CompletionSchedule.
        emptyStarsArray = GameObject.FindGameObjectsWithTag("EmptyStars")
                  .OrderBy(go => go.name).ToArray();


       fullStarsArray = GameObject.FindGameObjectsWithTag("FullStars")
                  .OrderBy(go => go.name).ToArray();

        butterfliesArray = GameObject.FindGameObjectsWithTag("butterfly");


        titleText.text = puzzleLoader.levelName;

        // Hidden until CompletionSchedule fades them in with CrossFadeAlpha.
        movesText.canvasRenderer.SetAlpha(0);
        goesText.canvasRenderer.SetAlpha(0);
        guiTimerText.canvasRenderer.SetAlpha(0);


        // Shares the hint count with the persistent progress object, so hints spent here persist
        // across levels.
        numHints = LevelProgressControl.control.hintPotCount;
        hintNumText.text = numHints.ToString();


        // Created here because it is hidden from the Inspector and must not be null before
        // RevealHints adds to it.
        hintIndexList = new List<int>();

	}

    /// <summary>
    /// Comparison delegate that orders two objects by name with string.CompareTo, the same ordering
    /// OrderBy applies in Awake.
    /// </summary>
    private int CompareGoNames(GameObject x, GameObject y)
    {
        return x.name.CompareTo(y.name);
    }

	void Start ()
    {
        /////////////
        // setup particle layers
        particlesDrag.GetComponent<Renderer>().sortingLayerName = "AboveSprites";



        // Starting value only. Every pickup in Update sets it again.
        appliedTouchYOffset = touchYOffset;
        pickupAnchorOffset = new Vector2(0, 0);


        // Started by name because stopping by string, as the completion check in Update does, only
        // affects coroutines started by string.
        StartCoroutine("HintButtonScaleSchedule");
	}

    /// <summary>
    /// Adds the unfinished session's time to the stored total when the app exits.
    /// </summary>
    void OnApplicationQuit()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("Pixelgrams quit mid play. Accumulating play time.");
        }
        // The timer is rounded to whole seconds before it is added to the stored total; a solved
        // puzzle added it on completion already.
        if(puzzleState != PuzzleState.PUZZLE_COMPLETE_SEQUENCE && puzzleState != PuzzleState.PUZZLE_COMPLETE)
        {
            AccumulatePlayTime(Mathf.RoundToInt(timer));
        }
    }

	/// <summary>
	/// One frame of play. Input is handled first, then the selected piece's scaling, snapping and
	/// settling run. The timer and the completion check come last. Each input block returns early
	/// while the completion sequence runs or a dialog suspends interaction.
	/// </summary>
	void Update ()
    {
        /////////////
        // Handle input and state management
        // currently per piece dragging, compromise on no drag and drop stacking
        ////
        
        if (Application.platform == RuntimePlatform.Android)
        {
            // GetKey stays true for every frame the key is held. After the first call ButtonBack
            // sets suspendInteraction, so later frames fail the check and the dialog opens only
            // once.
            if (Input.GetKey(KeyCode.Escape))
            {
                if(puzzleState == PuzzleState.PUZZLE_PLAYING && !suspendInteraction)
                {
                    ButtonBack();
                }
            }
        }

        // Pickup. A press with nothing selected and no hint running either leaves a finished
        // puzzle, picks up a piece, pats the cat, or plays the empty-tap effect.
        if(Input.GetMouseButtonDown(0))
        {
            if(selectedPiece == null)
            {
                if(isHinting == false)
                {
                    if(puzzleState == PuzzleState.PUZZLE_COMPLETE_SEQUENCE || suspendInteraction == true)
                    {
                        return;
                    }
                    // Once the puzzle is finished, any tap returns to the postcard scene and
                    // passes this level's id back, unless the pointer is over the share button.
                    if(puzzleState == PuzzleState.PUZZLE_COMPLETE)
                    {
                        if(isSocialSharing == true)
                        {
                            return;
                        }

                        // return to postcards
                        LevelProgressControl.control.isReturningFromLevel = true;
                        LevelProgressControl.control.puzzleReturnId = LevelProgressControl.control.currentLevelId;
                        SceneManager.LoadScene(LevelProgressControl.control.postcardOrigin);
                        return;
                    }
                    else
                    {
                        // The Vector2 conversion drops z, so only the x and y of the touch are
                        // used.
                        Vector2 wpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        if(Debug.isDebugBuild)
                        {
                            Debug.Log("MouseButtonDown 0");
                        }
                        
                        // Everything below the divider's y counts as tray, and tray pieces are
                        // picked by distance rather than by collider.
                        bool touchOverTray = isOverTray(wpos.y, trayDivider.transform.position.y);
                        if(touchOverTray == true)
                        {
                            // -1 when no tray piece centre lies within trayTouchThreshold of the
                            // touch.
                            int bindex = FindClosestPieceInTray(wpos.x, wpos.y, trayTouchThreshold);
                            if(bindex != -1)
                            {
                                if(Debug.isDebugBuild)
                                {
                                    Debug.Log("Best piece to select is " + bindex);
                                }
                                selectedPiece = piecesArray[bindex];

                                if(Debug.isDebugBuild)
                                {
                                    Debug.Log("Piece name " + selectedPiece.transform.name);
                                }
                            }
                        }
                        else
                        {
                            // A zero direction turns the cast into a point test at the touch. Tray
                            // pieces have their colliders switched off, so only board pieces and
                            // other scene colliders can be hit.
                            RaycastHit2D hit = Physics2D.Raycast(wpos, Vector2.zero, 20.0f);
                            if(hit)
                            {
                                if(Debug.isDebugBuild)
                                {
                                    Debug.Log("Hit something! " + hit.transform.name);
                                }
                                // Any collider whose name contains "Cat" is treated as the
                                // emoticon, and that touch never selects a piece.
                                if(hit.transform.name.Contains("Cat") == true)
                                {
                                    // Touched() returning 3 plays a purr and 4 a growl. Any other
                                    // result plays no sound.
                                    int result = emoticonSprite.GetComponent<EmoticonScript>().Touched();
                                    if(result == 3)
                                    {
                                        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CAT_PURR);
                                    }
                                    else
                                    if(result == 4)
                                    {
                                        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CAT_GROWL);
                                    }
                                    // we dont want to pick up cat
                                }
                                else
                                {
                                    // Colliders sit on the cell children, so the piece is the hit
                                    // object's parent.
                                    selectedPiece = hit.transform.parent.gameObject;
                                    if(Debug.isDebugBuild)
                                    {
                                        Debug.Log("Piece name " + selectedPiece.transform.name);
                                    }
                                }
                            }
                        }

                        if(selectedPiece != null)
                        {
                            // dont let the user select locked pieces
                            if(!puzzleLoader.pieceList[selectedPiece.GetComponent<PieceScript>().pieceIndex].isLocked)
                            {
                                // Cloned from the piece at its current scale and position. Its
                                // colour is overwritten per child afterwards.
                                CreateShadowPiece();

                                if(touchOverTray == false)
                                {
                                    // Frees the cells this piece claimed. This must happen before
                                    // it moves, because the clear step recomputes the cells from
                                    // the current position.
                                    if(!flagSelectedPiece) // one in grid not in error
                                    {
                                        ClearPieceGridPlacement(selectedPiece.GetComponent<PieceScript>().pieceIndex);
                                    }
                                    // A board pickup keeps the piece under the grip point through
                                    // pickupAnchorOffset, so the extra lift is not applied.
                                    appliedTouchYOffset = 0;
                                }
                                else
                                {
                                    appliedTouchYOffset = touchYOffset;
                                }

                                AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_FROM_TRAY);
                                selectedPiece.GetComponent<PieceScript>().pieceState = PieceScript.PieceState.PIECE_SELECTED;
                                dragInputState = DragInputState.DRAG_HELD;

                                if(touchOverTray == false)
                                {
                                    // For example, a piece at (3, 5) touched at (3.4, 5.2) gives
                                    // an offset of (-0.4, -0.2), and the drag keeps that gap. z is
                                    // set to -1 to draw above resting pieces.
                                    pickupAnchorOffset.x = selectedPiece.transform.position.x - wpos.x;
                                    pickupAnchorOffset.y = selectedPiece.transform.position.y - wpos.y;
                                    if(Debug.isDebugBuild)
                                    {
                                        Debug.Log("pickupAnchorOffset x,y " + pickupAnchorOffset.x + " " + pickupAnchorOffset.y);
                                    }
                                    selectedPiece.transform.position = new Vector3(wpos.x + pickupAnchorOffset.x, wpos.y + pickupAnchorOffset.y, -1);

                                }
                                else
                                {
                                    pickupAnchorOffset.x = 0;
                                    pickupAnchorOffset.y = 0;
                                    // A tray piece is not offset from the finger. It is lifted by
                                    // appliedTouchYOffset so it shows above the touch.
                                    selectedPiece.transform.position = new Vector3(selectedPiece.transform.position.x, selectedPiece.transform.position.y + appliedTouchYOffset, -1);
                                }

                                
                                if(touchOverTray == true)
                                {
                                    // Frees the tray slot, marks the piece as out of the tray and
                                    // starts the sine grow from tray size. Colliders come back on
                                    // so the piece can later be picked from the board by raycast.
                                    scaleCurr = trayPieceScale;

                                    trayPosArray[selectedPiece.GetComponent<PieceScript>().trayIndex].GetComponent<TrayPointScript>().isOccupied = false;
                                    selectedPiece.GetComponent<PieceScript>().trayIndex = -1;
                                    
                                    scaleTime = 0f;
                                    isScaling = true;
                                    scaleState = ScaleState.SCALE_UP;

                                    PieceCollidersEnable(selectedPiece.GetComponent<PieceScript>().pieceIndex, true);
                                }
                                else
                                {
                                    // A board piece is already at full scale, so no grow animation
                                    // is started.
                                    scaleCurr = 1.0f;
                                }

                                scaleRef = 1.0f;
                            }
                            else
                            {
                                // stop dangling reference
                                selectedPiece = null;
                            }
                        }
                        else
                        {
                            // Only taps below world y 7 play the drag particles, the next ghost
                            // fade and the empty-press sound.
                            if(wpos.y < 7f)
                            {
                                // this is a click not a drag
                                particlesDrag.Play();
                                ghostPiecesArray[ghostIndex].GetComponent<GhostFadeScript>().BeginFadeIn(wpos.x, wpos.y);
                                ghostIndex++;
                                // Wraps the pool index so the oldest ghost is reused.
                                ghostIndex %= ghostPiecesArray.Length;
                                AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_NULLPRESS);

                            }
                        }
                    }
                }
            }
        }

        // A press that starts with a piece still selected, such as one still settling, hides all
        // error overlays unless input is blocked.
        if(Input.GetMouseButtonDown(0))
        {
            if(selectedPiece != null)
            {
                // override on click
                if(puzzleState == PuzzleState.PUZZLE_COMPLETE_SEQUENCE || suspendInteraction == true)
                {
                    return;
                }
                DisableErrorOverlays();
            }
        }



        if(Input.GetMouseButton(0))
        {
            if(puzzleState == PuzzleState.PUZZLE_COMPLETE_SEQUENCE || suspendInteraction == true)
            {
                return;
            }
            // Outside a piece drag, the drag particles follow the finger while they are playing.
            if(dragInputState != DragInputState.DRAG_HELD)
            {
                Vector2 wpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if(particlesDrag.isPlaying == true)
                {
                    particlesDrag.transform.position = new Vector3(wpos.x, wpos.y, particlesDrag.transform.position.z);
                }
            }
        }

        // Release. A held piece goes back to the tray if dropped below the divider and is snapped
        // to the board otherwise. Both branches move to DRAG_ENDING so the settle step finishes
        // the drop.
        if(Input.GetMouseButtonUp(0))
        {
            if(puzzleState == PuzzleState.PUZZLE_COMPLETE_SEQUENCE || suspendInteraction == true)
            {
                return;
            }
            Vector2 wpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if(Debug.isDebugBuild)
            {
                Debug.Log("MouseButtonUp 0");
            }
            
            if(dragInputState == DragInputState.DRAG_HELD)
            {
                
                // Decided by the release position, not by where the piece was picked up from.
                bool touchOverTray = isOverTray(wpos.y, trayDivider.transform.position.y);
                if(touchOverTray == true)
                {
                    //-> snap to tray slot
                    //-> scale down
                    
                    dragInputState = DragInputState.DRAG_ENDING;
                    
                    // A tray drop gets no occupancy test when it settles.
                    testPieceOverlap = false;
                    
                    // Claims the lowest free slot at once, so another piece cannot take it during
                    // the snap.
                    int emptyCellIndex = FindEmptyTrayPoint();
                    trayPosArray[emptyCellIndex].GetComponent<TrayPointScript>().isOccupied = true;
                    
                    // lock in destination for scaling
                    snapRefX = trayPosArray[emptyCellIndex].transform.position.x;
                    snapRefY = trayPosArray[emptyCellIndex].transform.position.y;
                    
                    isSnappingToTray = true;
                    
                    //scaling to true tray size for snapping coords in dark pink area of screen
                    selectedPiece.GetComponent<PieceScript>().pieceState = PieceScript.PieceState.PIECE_IN_TRAY;
                    selectedPiece.GetComponent<PieceScript>().trayIndex = emptyCellIndex;

                    // Tray pieces lose their colliders and can then only be picked by distance.
                    PieceCollidersEnable(selectedPiece.GetComponent<PieceScript>().pieceIndex, false);
                    
                    // Shrinks back to tray size with the proportional SCALE_DOWN step.
                    scaleRef = trayPieceScale;
                    isScaling = true;
                    scaleState = ScaleState.SCALE_DOWN;
                    
                    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_TO_TRAY);

                    // emoticon update
                    emoticonSprite.GetComponent<EmoticonScript>().Wrong();
                }
                else
                {
                    //-> snap to grid
                    
                    testPieceOverlap = true;
                    
                    dragInputState = DragInputState.DRAG_ENDING;
                    
                    // The landing cell is the release position rounded to whole units, which is
                    // what the shadow piece showed during the drag.
                    snapRefX = Mathf.Round(selectedPiece.transform.position.x);
                    snapRefY = Mathf.Round(selectedPiece.transform.position.y);

                    isSnappingToGrid = true;
                    
                    // back to game size for grid input placement
                    selectedPiece.transform.position = new Vector3(selectedPiece.transform.position.x, selectedPiece.transform.position.y, -1);
                    // z returns to -1 here and is set to 0 only when the snap ends.
                    selectedPiece.GetComponent<PieceScript>().pieceState = PieceScript.PieceState.PIECE_ON_GRID;
                    
                    scaleRef = 1f;
                    // A short 1.1 pop. isScaling is not set, so the scale stays at 1.1 until the
                    // grid snap finishes and sets it to 1.
                    selectedPiece.transform.localScale = new Vector3(1.1f, 1.1f, 1);

                    // Every drop onto the board counts as a move, whether it lands right, wrong or
                    // is rejected.
                    numMoves++;


                    particlesPlacePiece.Play();
                    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_TO_GRID);
                }
                
                
            }
            
            // Stops the drag particles on every release, with or without a held piece.
            particlesDrag.Stop();
        }
        
        if(selectedPiece != null)
        {
            // Per-frame animation of the selected piece. These blocks keep running after release
            // until scaling and snapping report done.
            if(isScaling)
            {
                if(scaleState == ScaleState.SCALE_DOWN)
                {
                    // Proportional step clamped to 0.15 per frame. From 1.0 toward 0.25 with gain
                    // 15 and a 0.016 s frame, the raw step of -0.18 is clamped to -0.15.
                    float oscaleDelta = scaleRef - scaleCurr;
                    float scaleDelta = oscaleDelta * scaleGain * Time.smoothDeltaTime;
                    scaleDelta = Mathf.Clamp(scaleDelta, -0.15f, 0.15f);
                    scaleCurr += scaleDelta;
                }
                else if(scaleState == ScaleState.SCALE_UP)
                {
                    // scaleTime grows 250 degrees per second, and the scale is tray scale plus
                    // sin(scaleTime). With tray scale 0.25 the piece peaks at 1.25 near 90 degrees
                    // and is back at about 1.0 near 131 degrees, where the grow stops.
                    scaleTime += 250 * Time.smoothDeltaTime;
                    scaleCurr = trayPieceScale + Mathf.Sin((Mathf.PI / 180.0f) * scaleTime);
                }

                selectedPiece.transform.localScale = new Vector3(scaleCurr, scaleCurr, 1);
            }
            
            if(isSnappingToGrid || isSnappingToTray)
            {
                // Covers snapGain × frame time of the remaining gap each frame, so the approach is
                // exponential and never overshoots at normal frame rates.
                float xdelta = snapRefX - selectedPiece.transform.position.x;
                float scaleXdelta = xdelta * snapGain * Time.smoothDeltaTime;
                
                float ydelta = snapRefY - selectedPiece.transform.position.y;
                float scaleYdelta = ydelta * snapGain * Time.smoothDeltaTime;
                
                selectedPiece.transform.position = new Vector3(selectedPiece.transform.position.x + scaleXdelta, selectedPiece.transform.position.y + scaleYdelta, -1);
            }
            
            if(selectedPiece.GetComponent<PieceScript>().pieceState == PieceScript.PieceState.PIECE_SELECTED)
            {
                if(dragInputState == DragInputState.DRAG_HELD)
                {
                    if(Input.GetMouseButton(0))
                    {
                        // Follows the finger while held. y is clamped to between -20 and 8 before
                        // the grip offset is added, so the piece cannot be dragged far above the
                        // board.
                        Vector3 wpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        wpos.y += appliedTouchYOffset;
                        wpos.z = -1;
                        wpos.y = Mathf.Clamp(wpos.y, -20.0f, 8);
                        wpos.x += pickupAnchorOffset.x;
                        wpos.y += pickupAnchorOffset.y;
                        selectedPiece.transform.position = wpos;
                    }
                }
            }

            if(isScaling == true)
            {
                // SCALE_DOWN is treated as done within 0.1 of the target, and the target scale is
                // then set exactly.
                if(scaleState == ScaleState.SCALE_DOWN && Mathf.Abs(scaleCurr - scaleRef) < 0.1f)
                {
                    scaleCurr = scaleRef;
                    selectedPiece.transform.localScale = new Vector3(scaleCurr, scaleCurr, 1);
                    isScaling = false;
                }

                // SCALE_UP ends after 131 degrees of the sine curve and jumps to scaleRef, which
                // the pickup code set to 1.
                if(scaleState == ScaleState.SCALE_UP && scaleTime > 131.00f)
                {
                    scaleCurr = scaleRef;
                    selectedPiece.transform.localScale = new Vector3(scaleCurr, scaleCurr, 1);
                    isScaling = false;
                }
            }
            
            if(isSnappingToTray || isSnappingToGrid)
            {
                // The snap ends when both axes are within 0.01. The position is then set exactly
                // to the target with z back to 0.
                if(Mathf.Abs(snapRefX - selectedPiece.transform.position.x) < 0.01f)
                {
                    if(Mathf.Abs(snapRefY - selectedPiece.transform.position.y) < 0.01f)
                    {
                        // not great hack
                        selectedPiece.transform.position = new Vector3(snapRefX, snapRefY, 0);
                        
                        if(isSnappingToTray)
                        {
                            isSnappingToTray = false;
                        }
                        if(isSnappingToGrid)
                        {
                            isSnappingToGrid = false;
                            
                            // Clears the 1.1 pop set on the grid drop.
                            selectedPiece.transform.localScale = new Vector3(1f, 1f, 1);
                        }
                    }
                }
            }
        
            // Runs once every animation has finished. A board drop goes through the occupancy
            // test, which may nudge the piece or send it to the tray. A tray drop, or a board drop
            // already tested, releases the selected piece.
            if(isScaling == false   && 
                isSnappingToGrid == false && 
                isSnappingToTray == false &&
                dragInputState == DragInputState.DRAG_ENDING)
            {

                if(testPieceOverlap == true)
                {
                    // Succeeds only when none of the piece's in-bounds cells is held by another
                    // piece's index. On success the piece writes its own index into those cells.
                    if(TestPieceGridPlacement( selectedPiece.GetComponent<PieceScript>().pieceIndex ) == false)
                    {
                        emoticonSprite.GetComponent<EmoticonScript>().Wrong();

                        // no room in inn
                        // try and adjust
                        int outIndex = -1;
                        // Tries nearby offsets for a spot where every cell is in bounds and free.
                        // The first offset that fits wins.
                        if(NudgePiece(selectedPiece.GetComponent<PieceScript>().pieceIndex, out outIndex) == true)
                        {

                            // Moves the piece by the chosen offset at once, without a snap
                            // animation, then claims the cells at the new position.
                            selectedPiece.transform.position = new Vector3(
                                                                           selectedPiece.transform.position.x + nudgeOffsetArray[outIndex].x,
                                                                           selectedPiece.transform.position.y + nudgeOffsetArray[outIndex].y, 
                                                                           0);

                            // The second argument reads pieceScriptsArray at the same index, so it
                            // always equals the first.
                            UpdatePieceSolutionGridData(selectedPiece.GetComponent<PieceScript>().pieceIndex, 
                                                        pieceScriptsArray[selectedPiece.GetComponent<PieceScript>().pieceIndex].pieceIndex);
                            flagSelectedPiece = false;
                            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_OVERLAP);
                        }
                        else
                        {
                            // dont want it 
                            SlideToTray();
                        }
                    
                    }
                    else
                    {
                        // check if hit solution
                        int testPiece = selectedPiece.GetComponent<PieceScript>().pieceIndex;
                        // Correct means the rounded position plus the grid origin offset equals
                        // the piece's solution column and row.
                        bool isCorrect = Mathf.RoundToInt(piecesArray[testPiece].transform.position.x + solnGrid.originOffsetX) == puzzleLoader.pieceList[testPiece].worldCol &&
                                         Mathf.RoundToInt(piecesArray[testPiece].transform.position.y + solnGrid.originOffsetY) == puzzleLoader.pieceList[testPiece].worldRow;
                        if(isCorrect)
                        {
                            emoticonSprite.GetComponent<EmoticonScript>().Correct();
                        }
                        else
                        {
                            emoticonSprite.GetComponent<EmoticonScript>().ValidButWrong();
                            int ecount = emoticonSprite.GetComponent<EmoticonScript>().GetWrongCount();
                            // After three valid but wrong placements, the butterflies play and the
                            // wrong count resets.
                            if(ecount >= 3)
                            {
                                butterfliesArray[0].GetComponent<ButterflyScript>().Play();
                                butterfliesArray[1].GetComponent<ButterflyScript>().Play();
                                butterfliesArray[2].GetComponent<ButterflyScript>().Play();
                                emoticonSprite.GetComponent<EmoticonScript>().ResetWrongCount();

                                // special case
                                // allow user to choose free hints
                                // only do once

                                int suggestHintPref = PlayerPrefs.GetInt("SuggestHint", 0);
                                if(Debug.isDebugBuild)
                                {
                                    Debug.Log("MainLogic : Suggest Hint Pref : " + suggestHintPref);
                                }
                                if(suggestHintPref < 1)
                                {
                                    PlayerPrefs.SetInt("SuggestHint", 1);
                                    PlayerPrefs.Save();

                                    ShowHintSuggestDialog();
                                }
                            }
                        }
                    }
                    // Cleared after the test, so the next settle pass takes the release branch,
                    // unless SlideToTray has started new animations that must finish first.
                    testPieceOverlap = false;
                }
                else
                {
                    selectedPiece = null;
                    dragInputState = DragInputState.DRAG_NONE;
                    flagSelectedPiece = false;
                    // The shadow is destroyed together with the selection, so no stale copy
                    // survives a finished drop.
                    Destroy(shadowPiece);
                    shadowPiece = null;
                }
            }
            
            if(shadowPiece != null)
            {
                // Kept at the rounded cell under the piece and at the piece's scale. It is hidden
                // while that cell is below the tray divider.
                shadowPiece.transform.position = new Vector3(Mathf.Round(selectedPiece.transform.position.x), Mathf.Round(selectedPiece.transform.position.y), 0);
                shadowPiece.transform.localScale = selectedPiece.transform.localScale;
                if(shadowPiece.transform.position.y < trayDivider.transform.position.y)
                {
                    shadowPiece.SetActive(false);
                }
                else
                {
                    shadowPiece.SetActive(true);
                }

            }
        }

        if(puzzleState == PuzzleState.PUZZLE_PLAYING)
        {
            timer += Time.smoothDeltaTime;
        }
        
        // t.Minutes only runs from 0 to 59, so past an hour the label shows minutes modulo 60.
        TimeSpan t = TimeSpan.FromSeconds(timer);
        
        guiTimerText.text = string.Format("Time {0:D2}:{1:D2}", t.Minutes, t.Seconds);
        
        // DRAG_HELD - skip till after drag finishes to avoid varying frame issues
        if(dragInputState == DragInputState.DRAG_NONE)
        {
            piecesOkCount = PiecesInCorrectPosition();
            
            // Locked pieces start at their solution cells and count toward the total.
            if(piecesOkCount == piecesArray.Length)
            {
                if(puzzleState == PuzzleState.PUZZLE_PLAYING)
                {
                    // The coroutine starts in the same frame the state leaves PLAYING, so it
                    // cannot start twice and the timer stops here.
                    StartCoroutine(CompletionSchedule());
                    puzzleState = PuzzleState.PUZZLE_COMPLETE_SEQUENCE;

                    hintButton.interactable = false;
                    backButton.interactable = false;

                    // Stops the looping hint-button pulse. This works only because the pulse was
                    // started by name in Start.
                    StopCoroutine("HintButtonScaleSchedule");

                    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHEER);

                    // Marks the level complete and counts this attempt before the stars are worked
                    // out.
                    LevelProgressControl.control.completeArray[LevelProgressControl.control.currentLevelId] = 1;
                    LevelProgressControl.control.attemptsTakenArray[LevelProgressControl.control.currentLevelId]++;

                    int awardedStars = CalculateStarsWon();
                    // Stored stars only increase. A worse replay keeps the earlier best.
                    if(awardedStars > LevelProgressControl.control.starsArray[LevelProgressControl.control.currentLevelId])
                    {
                        LevelProgressControl.control.starsArray[LevelProgressControl.control.currentLevelId] = CalculateStarsWon();
                    }

                    LevelProgressControl.control.SaveProgressData();

                    // The rounded timer is added here, so OnApplicationQuit skips it once the
                    // puzzle is solved.
                    AccumulatePlayTime(Mathf.RoundToInt(timer));
                }
            }
        }
        
        piecesOkText.text = "OK " + piecesOkCount + "/" + piecesArray.Length;
        movesText.text = "Moves " + numMoves.ToString();
        goesText.text = "(Attempt " + LevelProgressControl.control.attemptsTakenArray[LevelProgressControl.control.currentLevelId].ToString() + ")";

        // Written every frame, so the debug text object must exist in the scene.
        debugText.text = "Debug:\nflagSelectedPiece " + flagSelectedPiece;
    }
    
    /// <summary>
    /// Spends one hint to strobe every board piece that is off its solution cell. Pieces in the
    /// tray and correctly placed pieces are skipped.
    /// </summary>
    public void RevealHints()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("RevealHints");
        }
        if(numHints > 0)
        {
            // find interesting pieces
            for (int i = 0; i < pieceScriptsArray.Length; i++)
            {
                // ignore pieces in correct positions
                if(Mathf.RoundToInt(pieceScriptsArray[i].transform.position.x + solnGrid.originOffsetX) == puzzleLoader.pieceList[i].worldCol &&
                   Mathf.RoundToInt(pieceScriptsArray[i].transform.position.y + solnGrid.originOffsetY) == puzzleLoader.pieceList[i].worldRow)
                {
                    continue;
                }
                // ignore pieces in tray
                if(pieceScriptsArray[i].trayIndex >= 0)
                {
                    continue;
                }
                // Appends to the list, which is cleared at the end of HintSchedule. The list is
                // therefore empty at each call, because hint buttons are refused while a hint
                // runs.
                hintIndexList.Add(i);
            }

            // When no board piece is misplaced, no hint is spent and no sound plays.
            if(hintIndexList.Count > 0)
            {
                AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_OK);
                isHinting = true;
                numHints--;
                // The local count and the shared pot are decremented together so they stay equal.
                LevelProgressControl.control.hintPotCount--;
                hintNumText.text = numHints.ToString();
                StartCoroutine(HintSchedule());
            }           
        }
        else
        {
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_NONE);
        }
    }

    /// <summary>
    /// Spends one hint to show the finished picture for a few seconds through RevealSchedule.
    /// </summary>
    public void RevealSolution()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("RevealSolution");
        }
        if(numHints > 0)
        {
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_OK);
            isHinting = true;
            numHints--;
            LevelProgressControl.control.hintPotCount--;
            hintNumText.text = numHints.ToString();
            StartCoroutine(RevealSchedule());
        }
        else
        {
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_NONE);
        }
    }
    
	/// <summary>
	/// Opens the hint dialog. Its use and reveal buttons are enabled only while hints remain, and
	/// the board is blocked until the dialog closes.
	/// </summary>
	public void ShowHintSelectionDialog()
    {
        dialogAdvertHint.GetComponent<Animation>().Play("Slide-BackDialog-In");
        
        if (numHints <= 0)
        {
            GameObject showAdBtn = dialogAdvertHint.transform.Find("ButtonUse").gameObject;
            if(showAdBtn != null)
            {
                showAdBtn.GetComponent<Button>().interactable = false;
            }
            
            GameObject revealBtn = dialogAdvertHint.transform.Find("ButtonReveal").gameObject;
            if(revealBtn != null)
            {
                revealBtn.GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            GameObject showAdBtn = dialogAdvertHint.transform.Find("ButtonUse").gameObject;
            if(showAdBtn != null)
            {
                showAdBtn.GetComponent<Button>().interactable = true;
            }
            
            GameObject revealBtn = dialogAdvertHint.transform.Find("ButtonReveal").gameObject;
            if(revealBtn != null)
            {
                revealBtn.GetComponent<Button>().interactable = true;
            }
        }

        // The gel fades in behind every dialog, and its matching fade-out runs when the dialog is
        // cleared.
        dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");   
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        emoticonSprite.GetComponent<EmoticonScript>().Indecision();

        backButton.interactable = false;
        hintButton.interactable = false;

        suspendInteraction = true;
    }

    /// <summary>
    /// Reverses ShowHintSelectionDialog and returns board input and both buttons to the player.
    /// </summary>
    public void ClearHintSelectionDialog()
    {

        dialogAdvertHint.GetComponent<Animation>().Play("Slide-BackDialog-Out");   
        dialogGel.GetComponent<Animation>().Play("Fade-Out-Gel");   
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        emoticonSprite.GetComponent<EmoticonScript>().Heart(true);

        backButton.interactable = true;
        hintButton.interactable = true;

        suspendInteraction = false;
    }

    
    // Various buttons
    
    public void ButtonHint()
    {
        // Refused while a piece is held or settling, while a hint runs, or during the completion
        // sequence.
        if(selectedPiece == null && isHinting == false && puzzleState != PuzzleState.PUZZLE_COMPLETE_SEQUENCE)
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log("ButtonHint");
            }

            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
            ShowHintSelectionDialog();
        }
    }
    
    public void ButtonBack()
    {
        // Refused while a piece is held or settling, or during the completion sequence.
        if(selectedPiece == null && puzzleState != PuzzleState.PUZZLE_COMPLETE_SEQUENCE)
        {
            dialogAreYouSure.GetComponent<Animation>().Play("Slide-BackDialog-In");   
            dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

            emoticonSprite.GetComponent<EmoticonScript>().Indecision();
            
            backButton.interactable = false;
            hintButton.interactable = false;
            
            suspendInteraction = true;

        }
    }
    
    /// <summary>
    /// Confirms leaving mid-puzzle. Sending -1 as the return id, instead of the level id sent on
    /// completion, tells the postcard scene no puzzle was just finished.
    /// </summary>
    public void ButtonBackYes()
    {
        LevelProgressControl.control.isReturningFromLevel = true;
        LevelProgressControl.control.puzzleReturnId = -1; // sentinel
        
        LevelProgressControl.control.SaveProgressData();

        // Adds the unfinished session time before the scene is left.
        AccumulatePlayTime(Mathf.RoundToInt(timer));

        SceneManager.LoadScene(LevelProgressControl.control.postcardOrigin);
    }
    
    /// <summary>
    /// Closes the leave dialog, lets the board accept input again and restores both buttons.
    /// </summary>
    public void ButtonBackNo()
    {
        
        dialogAreYouSure.GetComponent<Animation>().Play("Slide-BackDialog-Out");
        dialogGel.GetComponent<Animation>().Play("Fade-Out-Gel");      
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        emoticonSprite.GetComponent<EmoticonScript>().Heart(true);

        backButton.interactable = true;
        hintButton.interactable = true;
        
        suspendInteraction = false;
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CAT_PURR);
    }

    /// <summary>
    /// The one-second delay lets the dialog slide out before the hint starts. Invoke finds the
    /// method by its name string.
    /// </summary>
    public void ButtonAdUse()
    {
        ClearHintSelectionDialog();
        Invoke("RevealHints", 1.0f);
    }

    public void ButtonAdReveal()
    {
        ClearHintSelectionDialog();
        Invoke("RevealSolution", 1.0f);
    }

    /// <summary>
    /// The dialog stays open. HandleShowResult closes it when the ad reports a result.
    /// </summary>
    public void ButtonAdWatch()
    {
        ShowRewardedAd();
    }

    public void ButtonAdClose()
    {
        ClearHintSelectionDialog();
    }

    /// <summary>
    /// Blocks board input and both buttons until ButtonHintSuggestClose runs.
    /// </summary>
    public void ShowHintSuggestDialog()
    {
        dialogSuggestHint.GetComponent<Animation>().Play("Slide-BackDialog-In");
        dialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        backButton.interactable = false;
        hintButton.interactable = false;

        suspendInteraction = true;
    }

    public void ButtonHintSuggestClose()
    {
        dialogSuggestHint.GetComponent<Animation>().Play("Slide-BackDialog-Out");
        dialogGel.GetComponent<Animation>().Play("Fade-Out-Gel");
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        emoticonSprite.GetComponent<EmoticonScript>().Heart(true);

        backButton.interactable = true;
        hintButton.interactable = true;

        suspendInteraction = false;
    }
    
    
    /// <summary>
    /// Returns the lowest-index free slot, or -1 when every slot is taken.
    /// </summary>
    private int FindEmptyTrayPoint()
    {
        int emptyCellIndex = -1;
        for (int i = 0; i < trayPosArray.Length; i++)
        {
            if(trayPosArray[i].GetComponent<TrayPointScript>().isOccupied == false)
            {
                emptyCellIndex = i;
                
                if(Debug.isDebugBuild)
                {
                    Debug.Log("FindEmptyTrayPoint at point " + i);
                }
                
                break;
            }
        }
        return emptyCellIndex;
    }
    
    /// <summary>
    /// Shrinks the piece to tray scale, moves it onto the first free slot, marks that slot taken
    /// and records it. Colliders go off so the piece can only be picked by distance.
    /// </summary>
    private void PlacePieceInTray(int pieceIndex)
    {
        int emptyCellIndex = FindEmptyTrayPoint();
        if(emptyCellIndex == -1)
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log("No empty traypoint!");
            }
            
            return;
        }
        
        piecesArray[pieceIndex].transform.localScale = new Vector3(trayPieceScale, trayPieceScale, 1);
        piecesArray[pieceIndex].transform.position = trayPosArray[emptyCellIndex].transform.position;
        trayPosArray[emptyCellIndex].GetComponent<TrayPointScript>().isOccupied = true;
        pieceScriptsArray[pieceIndex].trayIndex = emptyCellIndex;


        PieceCollidersEnable(pieceIndex, false);        
    }
    
    /// <summary>
    /// Switches every BoxCollider2D on the piece's cells, which decides whether the board raycast
    /// can hit the piece.
    /// </summary>
    private void PieceCollidersEnable(int pieceIndex, bool bEnable)
    {
        BoxCollider2D[] collidersArray = piecesArray[pieceIndex].GetComponentsInChildren<BoxCollider2D>();
        foreach (var collider in collidersArray) 
        {
            collider.enabled = bEnable;
        }
    }
    
    /// <summary>
    /// Strictly below the divider counts as tray, so a point exactly on it counts as board.
    /// </summary>
    private bool isOverTray(float yTest, float yDivide)
    {
        if(yTest < yDivide)
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Nearest tray piece to the touch by centre distance, or -1 when the nearest is further than
    /// minDist. For example, pieces 1.2 and 2.5 away with minDist 2 give the first one.
    /// </summary>
    private int FindClosestPieceInTray(float xTest, float yTest, float minDist)
    {
        int returnedIndex = -1;
        // Starting cap of 100 world units, so a piece further away than that is never picked,
        // whatever minDist is.
        float closestDist = 100f;
        for (int i = 0; i < pieceScriptsArray.Length; i++)
        {
            if(pieceScriptsArray[i].trayIndex == -1)
            {
                // only want the ones in the tray
                continue;
            }

            float dist = Vector2.Distance(pieceScriptsArray[i].transform.position, new Vector2(xTest, yTest));
            if(dist < closestDist)
            {
                closestDist = dist;
                returnedIndex = i;
            }
        }
        
        if(closestDist > minDist)
        {
            returnedIndex = -1;
        }
        
        return returnedIndex;
    }
    

    /// <summary>
    /// Counts pieces whose rounded position plus the grid origin offset matches their solution
    /// column and row. Tray slots that happen to line up would count too.
    /// </summary>
    private int PiecesInCorrectPosition()
    {
        int okCount = 0;
        for (int i = 0; i < piecesArray.Length; i++)
        {
            if(Mathf.RoundToInt(piecesArray[i].transform.position.x + solnGrid.originOffsetX) == puzzleLoader.pieceList[i].worldCol)
            {
                if(Mathf.RoundToInt(piecesArray[i].transform.position.y + solnGrid.originOffsetY) == puzzleLoader.pieceList[i].worldRow)
                {
                    ++okCount;
                }
            }
        }

        return okCount;
    }
    
    /// <summary>
    /// Piecewise linear curve on x clamped to the range 0 to 1. With tray scale 0.25, both pieces
    /// give 1.2 at x = 0.8, and the curve ends at 1.0 when x = 1.
    /// </summary>
    private float PWLinearScaleUp(float x)
    {
        x = Mathf.Clamp(x, 0, 1);
        if(x < 0.8)
        {
            return 1.1875f * x + trayPieceScale; // 0.25 + 20_19 ( 19/16 = 1.1875 )
        }
        else
        {
            return -1.0f * x + 2.0f;
        }
    }
    
    
    /// <summary>
    /// Writes data into every in-bounds cell under the piece's current rounded position. Callers
    /// pass the piece's own index to claim the cells.
    /// </summary>
    private void UpdatePieceSolutionGridData(int pieceId, int data)
    {
        for (int i = 0; i < puzzleLoader.pieceList[pieceId].cellList.Count; i++)
        {
            int col = Mathf.RoundToInt(piecesArray[pieceId].transform.position.x + solnGrid.originOffsetX) + puzzleLoader.pieceList[pieceId].cellList[i].localCol;
            int row = Mathf.RoundToInt(piecesArray[pieceId].transform.position.y + solnGrid.originOffsetY) + puzzleLoader.pieceList[pieceId].cellList[i].localRow;
            
            // Cells outside the grid are skipped, so a piece partly off the grid claims only the
            // cells inside it.
            if(col < 0 || col >= solnGrid.gridCols || row < 0 || row >= solnGrid.gridRows)
            {
                if(Debug.isDebugBuild)
                {
                    Debug.Log("VGRID op OB. Ignoring");
                }
                continue;
            }
            
            int vgIndex = solnGrid.ComputeGridIndexFromRowCol(row, col);
            
            solnGrid.SetCellUserData(vgIndex, data);
        } 
    }
    
    /// <summary>
    /// Restores each in-bounds cell under the piece to CELL_INPUZZ or CELL_OUTPUZZ, depending on
    /// whether it is a solution cell. It must be called before the piece moves off those cells.
    /// </summary>
    private void ClearPieceSolutionGridData(int pieceId)
    {
        for (int i = 0; i < puzzleLoader.pieceList[pieceId].cellList.Count; i++)
        {
            int col = Mathf.RoundToInt(piecesArray[pieceId].transform.position.x + solnGrid.originOffsetX) + puzzleLoader.pieceList[pieceId].cellList[i].localCol;
            int row = Mathf.RoundToInt(piecesArray[pieceId].transform.position.y + solnGrid.originOffsetY) + puzzleLoader.pieceList[pieceId].cellList[i].localRow;

            if(col < 0 || col >= solnGrid.gridCols || row < 0 || row >= solnGrid.gridRows)
            {
                if(Debug.isDebugBuild)
                {
                    Debug.Log("VGRID op OB. Ignoring");
                }
                continue;
            }

            int vgIndex = solnGrid.ComputeGridIndexFromRowCol(row, col);

            // put back to origin state
            if(solnGrid.IsSolnCell(vgIndex) == true)
            {
                solnGrid.SetCellUserData(vgIndex, Grid.CELL_INPUZZ);
            }
            else
            {
                solnGrid.SetCellUserData(vgIndex, Grid.CELL_OUTPUZZ);
            }

        } 
    }
    
    /// <summary>
    /// True when any in-bounds cell under the piece holds a value other than CELL_INPUZZ or
    /// CELL_OUTPUZZ, meaning another piece's index. Cells outside the grid are ignored, so a drop
    /// hanging off the edge can pass.
    /// </summary>
    private bool TestPieceOverlapOrOB(int pieceId)
    {
        bool overlaps = false;
        for (int i = 0; i < puzzleLoader.pieceList[pieceId].cellList.Count; i++)
        {
            int col = Mathf.RoundToInt(piecesArray[pieceId].transform.position.x + solnGrid.originOffsetX) + puzzleLoader.pieceList[pieceId].cellList[i].localCol;
            int row = Mathf.RoundToInt(piecesArray[pieceId].transform.position.y + solnGrid.originOffsetY) + puzzleLoader.pieceList[pieceId].cellList[i].localRow;
            
            if(col < 0 || col >= solnGrid.gridCols || row < 0 || row >= solnGrid.gridRows)
            {
                if(Debug.isDebugBuild)
                {
                    Debug.Log("VGRID op OB. Ignoring");
                }
                continue;
            }
            
            int vgIndex = solnGrid.ComputeGridIndexFromRowCol(row, col);
            
            if(solnGrid.GetCellUserData(vgIndex) != Grid.CELL_INPUZZ)
            {
                if(solnGrid.GetCellUserData(vgIndex) != Grid.CELL_OUTPUZZ)
                {
                    overlaps = true;
                    break;
                }
            }
        } 
        
        return overlaps;
    }

    /// <summary>
    /// Same test at the position shifted by the given whole-cell offset. Here a cell outside the
    /// grid also counts as a failure, so a nudge always lands fully inside.
    /// </summary>
    private bool TestPieceOverlapOrOB(int pieceId, int nudgeOffsetCol, int nudgeOffsetRow)
    {
        for (int i = 0; i < puzzleLoader.pieceList[pieceId].cellList.Count; i++)
        {
            int col = Mathf.RoundToInt(piecesArray[pieceId].transform.position.x + solnGrid.originOffsetX) + puzzleLoader.pieceList[pieceId].cellList[i].localCol + nudgeOffsetCol;
            int row = Mathf.RoundToInt(piecesArray[pieceId].transform.position.y + solnGrid.originOffsetY) + puzzleLoader.pieceList[pieceId].cellList[i].localRow + nudgeOffsetRow;
            
            if(col < 0 || col >= solnGrid.gridCols || row < 0 || row >= solnGrid.gridRows)
            {
                return true;
            }
            
            int vgIndex = solnGrid.ComputeGridIndexFromRowCol(row, col);
            
            if(solnGrid.GetCellUserData(vgIndex) != Grid.CELL_INPUZZ)
            {
                if(solnGrid.GetCellUserData(vgIndex) != Grid.CELL_OUTPUZZ)
                {
                    return true;
                }
            }
        } 

        return false;
    }

    /// <summary>
    /// Returns the piece's cells to their starting state and prints the grid.
    /// </summary>
    private void ClearPieceGridPlacement(int pieceId)
    {
        ClearPieceSolutionGridData(pieceId);
        solnGrid.Print();
    }

    /// <summary>
    /// Returns true and claims the cells when nothing overlaps. Otherwise it sets flagSelectedPiece
    /// and leaves the grid unchanged.
    /// </summary>
    private bool TestPieceGridPlacement(int pieceId)
    {
        if(TestPieceOverlapOrOB(pieceId) == false)
        {
            UpdatePieceSolutionGridData(pieceId, pieceScriptsArray[pieceId].pieceIndex);
            flagSelectedPiece = false;
        }
        else
        {
            flagSelectedPiece = true;
        }

        solnGrid.Print();

        return !flagSelectedPiece;
    }

    private bool NudgePiece(int pieceId, out int nudgeIndex)
    {
        // assume y down
        for (int i = 0; i < nudgeOffsetArray.Length; i++)
        {
            // Offsets are tried in table order: the eight cells one step away, then the sixteen
            // two steps away. The first free spot is taken, so nearer spots win.
            if(TestPieceOverlapOrOB(pieceId, Mathf.RoundToInt(nudgeOffsetArray[i].x), Mathf.RoundToInt(nudgeOffsetArray[i].y)) == false)
            {
                nudgeIndex = i;
                return true;
            }
        }

        // -1 goes with a false result. Callers must not index the offset table with it.
        nudgeIndex = -1;
        return false;
    }

    /// <summary>
    /// Tray drop used when a board drop cannot be placed. It claims the first free slot and starts
    /// the same snap and shrink as a release over the tray.
    /// </summary>
    private void SlideToTray()
    {
        dragInputState = DragInputState.DRAG_ENDING;

        testPieceOverlap = false;

        int emptyCellIndex = FindEmptyTrayPoint();
        trayPosArray[emptyCellIndex].GetComponent<TrayPointScript>().isOccupied = true;

        // lock in destination for scaling
        snapRefX = trayPosArray[emptyCellIndex].transform.position.x;
        snapRefY = trayPosArray[emptyCellIndex].transform.position.y;

        isSnappingToTray = true;

        //scaling to true tray size for snapping coords in dark pink area of screen
        selectedPiece.GetComponent<PieceScript>().pieceState = PieceScript.PieceState.PIECE_IN_TRAY;
        selectedPiece.GetComponent<PieceScript>().trayIndex = emptyCellIndex;
        
        PieceCollidersEnable(selectedPiece.GetComponent<PieceScript>().pieceIndex, false);

        scaleRef = trayPieceScale;
        isScaling = true;
        scaleState = ScaleState.SCALE_DOWN;

        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_TO_TRAY);

        // emoticon update
        emoticonSprite.GetComponent<EmoticonScript>().Wrong();
    }


    /// <summary>
    /// Places one overlay on each cell child of the selected piece and shows it, using the pool in
    /// order from index 0.
    /// </summary>
    private void EnableErrorOverlays()
    {
        int i = 0;
        foreach(Transform child in selectedPiece.transform)
        {
            errorOverlayArray[i].transform.position = child.position;
            errorOverlayArray[i].GetComponent<SpriteRenderer>().enabled = true;
            i++;
        }
    }

    /// <summary>
    /// Hides every pooled overlay whether it was in use or not.
    /// </summary>
    private void DisableErrorOverlays()
    {
        for (int i = 0; i < errorOverlayArray.Length; i++)
        {
            errorOverlayArray[i].GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// The copy keeps the piece's shape. Each child's colour becomes white at 0.55 alpha, so it
    /// reads as a landing preview.
    /// </summary>
    void CreateShadowPiece()
    {
        if(selectedPiece == null)
        {
            return;
        }

        shadowPiece = Instantiate(selectedPiece, selectedPiece.transform.position, selectedPiece.transform.rotation) as GameObject;
        foreach(Transform child in shadowPiece.transform)
        {
            Color c = child.GetComponent<Renderer>().material.color;
            
            c.r = 1f;
            c.g = 1f;
            c.b = 1f;
            c.a = 0.55f;

            child.GetComponent<Renderer>().material.color = c;
        }
    }

    /// <summary>
    /// Star bands are measured in moves above the piece count. With 10 pieces and an increment of
    /// 5, up to 15 moves gives 3 stars, up to 20 gives 2, up to 25 gives 1, and more gives 0.
    /// </summary>
    int CalculateStarsWon()
    {
        int pcount = pieceScriptsArray.Length;  // == piecesArray.Length

        if(numMoves <= pcount + starAwardIncrement)
        {
            return 3;
        }
        if(numMoves <= pcount + starAwardIncrement * 2)
        {
            return 2;
        }
        if(numMoves <= pcount + starAwardIncrement * 3)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Keeps a running total of whole seconds in PlayerPrefs, stored as a fixed constant plus three
    /// times the seconds. A stored constant + 300 decodes to 100 s, and adding 45 writes constant +
    /// 435.
    /// </summary>
    void AccumulatePlayTime(int t)
    {
        int accumulatedTime = PlayerPrefs.GetInt("PuzzleStateId", -1);

        // A missing key decodes to zero seconds.
        if(accumulatedTime == -1)
        {
            accumulatedTime = 287462819;
        }

        // secure int conversion 
        accumulatedTime = (accumulatedTime - 287462819)/3;

        // A decoded total outside 0 to 3600 is reset to 300 s and written back. The seconds from
        // this call are then dropped.
        if(accumulatedTime < 0 || accumulatedTime > 3600)
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log("Accumulated Time Range Check Error : " + accumulatedTime);
            }
            
            accumulatedTime = 300;
            accumulatedTime = 287462819 + (accumulatedTime * 3);
            PlayerPrefs.SetInt("PuzzleStateId", accumulatedTime);
            return;
        }

        accumulatedTime += t;

        // secure int conversion 287462819
        accumulatedTime = 287462819 + (accumulatedTime * 3);
        PlayerPrefs.SetInt("PuzzleStateId", accumulatedTime);
    }
    
    /// <summary>
    /// Completion timeline. The finished picture fades in, the emoticon changes and the cleared
    /// text plays, then particles and empty stars start and the stat texts fade in. Full stars
    /// follow at 0.2 s steps, and the state becomes COMPLETE at the end.
    /// </summary>
    IEnumerator CompletionSchedule()
    {
        string spriteFilePath = "Textures/" + LevelProgressControl.control.puzzleBasename;
        completeSprite.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spriteFilePath);
        completeSprite.transform.position = new Vector3(0,0,0);
        completeSprite.GetComponent<FadeInScript>().BeginFadeIn();
        // Waits exactly the fade-in length read from the sprite's fade script.
        yield return new WaitForSeconds(completeSprite.GetComponent<FadeInScript>().fadeTime);


        // text fades in, stars spin out one after another ,
        emoticonSprite.GetComponent<EmoticonScript>().CancelEmoticons();
        emoticonSprite.GetComponent<EmoticonScript>().Heart(false);

        clearedText.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1f);

        particlesCascade.Play();
        for (int i = 0; i < emptyStarsArray.Length; i++)
        {
            emptyStarsArray[i].GetComponent<Animation>().Play();
        }

        // fade block
        movesText.CrossFadeAlpha (1f, 0.5f, false);
        goesText.CrossFadeAlpha (1f, 0.5f, false);
        guiTimerText.CrossFadeAlpha (1f, 0.5f, false);
        
        yield return new WaitForSeconds(0.6f);

        // Recomputed from the same move count used to save stars in Update, so the display matches
        // the stored result.
        int starsWon = CalculateStarsWon();

        if(starsWon >= 1)
        {
            fullStarsArray[0].GetComponent<SpriteRenderer>().enabled = true;
            fullStarsArray[0].GetComponent<RadialParticlesScript>().Reset(false);
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_RX_STAR_1);
        }

        yield return new WaitForSeconds(0.2f);

        if(starsWon >= 2)
        {
            fullStarsArray[1].GetComponent<SpriteRenderer>().enabled = true;
            fullStarsArray[1].GetComponent<RadialParticlesScript>().Reset(false);
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_RX_STAR_2);
        }

        yield return new WaitForSeconds(0.2f);

        if(starsWon == 3)
        {
            fullStarsArray[2].GetComponent<SpriteRenderer>().enabled = true;
            fullStarsArray[2].GetComponent<RadialParticlesScript>().Reset(false);
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_RX_STAR_3);

        }

        // Only from here does a tap leave the scene, so taps during the sequence are ignored.
        puzzleState = PuzzleState.PUZZLE_COMPLETE;

        // Shown only after the sequence, so it cannot be pressed while stars are still appearing.
        shareViaFBButton.gameObject.SetActive(true);

     
    }

    /// <summary>
    /// Shows the finished picture for about four seconds in total. Input and both buttons stay
    /// blocked until it slides back out.
    /// </summary>
    IEnumerator RevealSchedule()
    {
        emoticonSprite.GetComponent<EmoticonScript>().Indecision();
        backButton.interactable = false;
        hintButton.interactable = false;
        suspendInteraction = true;

        string spriteFilePath = "Textures/" + LevelProgressControl.control.puzzleBasename;
        completeSprite.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(spriteFilePath);
        completeSprite.GetComponent<Renderer>().enabled = true;

        completeSprite.GetComponent<Animation>().Play("Slide-RevealSprite-In");
        yield return new WaitForSeconds(1.0f);

        yield return new WaitForSeconds(2.0f);

        completeSprite.GetComponent<Animation>().Play("Slide-RevealSprite-Out");
        yield return new WaitForSeconds(1.0f);
        completeSprite.GetComponent<Renderer>().enabled = false;
        
        isHinting = false;
        backButton.interactable = true;
        hintButton.interactable = true;
        suspendInteraction = false;
    }

    /// <summary>
    /// Toggles the listed pieces on and off with waits shrinking by a factor of 0.6: 0.5, 0.3,
    /// 0.18, 0.108, 0.065, 0.039 and 0.023 s. That is seven toggles over about 1.2 s, ending
    /// hidden.
    /// </summary>
    IEnumerator HintSchedule()
    {
        // strobe pieces
        bool flipOff = true;
        float yieldTime = 0.5f;
        
        while(yieldTime > 0.02f)
        {
            for (int i = 0; i < hintIndexList.Count; i++)
            {
                if(flipOff)
                {
                    pieceScriptsArray[hintIndexList[i]].gameObject.SetActive(false);
                }
                else
                {
                    pieceScriptsArray[hintIndexList[i]].gameObject.SetActive(true);
                }
            }
            flipOff = !flipOff;
            yield return new WaitForSeconds(yieldTime);
            yieldTime *= 0.6f;
        }

        // leave in on state
        for (int i = 0; i < hintIndexList.Count; i++)
        {
            pieceScriptsArray[hintIndexList[i]].gameObject.SetActive(true);
        }
        
        isHinting = false;
        hintIndexList.Clear();
    }

    /// <summary>
    /// Pulses the hint button every five seconds until it is stopped by name when the puzzle
    /// completes.
    /// </summary>
    IEnumerator HintButtonScaleSchedule()
    {
        while(true)
        {
            yield return new WaitForSeconds(5.0f);
            hintButton.GetComponent<Animation>().Play("Scale-Hint");
        }
    }

    /// <summary>
    /// Plays the rewarded video placement when it is ready. Otherwise only the no-hint sound plays
    /// and the dialog stays open.
    /// </summary>
    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }    
        else
        {
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_NONE);
        }    
    }

    /// <summary>
    /// Every result closes the hint dialog. Only a finished ad adds two hints to the shared pot,
    /// and the local count is then read back from the pot.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
        case ShowResult.Finished:
            if(Debug.isDebugBuild)
            {
                Debug.Log("The ad was successfully shown.");
            }
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_COLLECT_HINT);
            LevelProgressControl.control.RewardHintPot(2);
                
            numHints = LevelProgressControl.control.hintPotCount;
            hintNumText.text = numHints.ToString();
            ClearHintSelectionDialog();
            break;

        case ShowResult.Skipped:
            if(Debug.isDebugBuild)
            {
                Debug.Log("The ad was skipped before reaching the end.");
            }
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_NONE);
            ClearHintSelectionDialog();
            break;
        case ShowResult.Failed:
            if(Debug.isDebugBuild)
            {
                Debug.LogError("The ad failed to be shown.");
            }
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_HINT_NONE);
            ClearHintSelectionDialog();
            break;
        }
    }


    // 
    // Social Callbacks
    // 

    public void PressFBShareButton()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("PressFBShareButton");
        }

        // The share text uses whole seconds, rounded down, from the same timer the clock label
        // shows.
        TimeSpan t = TimeSpan.FromSeconds(timer);

        string solvingTime = Math.Floor(t.TotalSeconds).ToString();


        // Built from the level name, move count, seconds and attempt count as they stand when the
        // button is pressed.
        string descriptionText = "I pieced together the " + puzzleLoader.levelName + 
                                " with " + numMoves.ToString() + " moves in " + 
                                solvingTime + " seconds on attempt " + 
                                LevelProgressControl.control.attemptsTakenArray[LevelProgressControl.control.currentLevelId].ToString() + 
                                "! Can you beat that?";
        
        ShareToFacebook("http://game.example", "Join Kitzel And Play Pixelgrams!", "Join in the puzzling and help Kitzel the Cat clean up its world.", descriptionText, "http://media.example/share-image.png", "http://www.facebook.com");
    }

    /// <summary>
    /// Builds a share dialog URL and opens it in the platform browser. Only the name and
    /// description are URL-escaped, and the caption argument is not added to the URL.
    /// </summary>
    void ShareToFacebook(string linkParameter, string nameParameter, string captionParameter, string descriptionParameter, string pictureParameter, string redirectParameter)
    {
        string url = FACEBOOK_URL + "?app_id=" + FACEBOOK_APP_ID + "&display=page&m2w&link=" + linkParameter + 
                     "&name=" + WWW.EscapeURL(nameParameter) + 
                     "&description=" + WWW.EscapeURL(descriptionParameter) + 
                     "&picture=" + pictureParameter + 
                     "&redirect_uri=" + redirectParameter;
        Application.OpenURL(url);
    }

    public void PointerEnterFBShareButton()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("PointerEnterFBShareButton");
        }
        
        // Set while the pointer is over the share button, so the tap that presses it does not also
        // leave the scene in Update.
        isSocialSharing = true;
    }
    
    public void PointerExitFBShareButton()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("PointerExitFBShareButton");
        }
        
        // Cleared when the pointer leaves the button, so the next tap elsewhere returns to the
        // postcard scene.
        isSocialSharing = false;
    }

}
