/*
 * Drives a two-chapter map screen in which a marker walks along a path through postcard nodes, and
 * tapping a reachable node opens that node's scene. Start gathers tagged scene objects and picks
 * the chapter from the stored return id. It then builds that chapter's path, sets each node's lock
 * state and score sprite from per-pack completion counts, and starts the menu music. Update
 * handles the back key, taps, drag swipes and each frame's step of splineRatioCurrent toward
 * splineRatioTarget. A chapter change plays slide animations, then after 0.75 s rebuilds the path
 * and puts the marker at its start. Arriving at an available node slides in a dialog, and
 * AutoLoadPostcard opens the scene two seconds later if the dialog is still on screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;

public class HubLogicScript : MonoBehaviour
{
    public GameObject playerMarker;
    public ParticleSystem dustTrailParticles;
    /// <summary>
    /// Measured in path ratio per second, where the whole path spans 0 to 1, so at 2 the marker
    /// crosses a full chapter path in about half a second.
    /// </summary>
    public float playerSpeed = 2;

    public Button backButton;
    public Button nextButton;
    public Button prevButton;

    public GameObject nodeDialog;
    public GameObject nodeDialogText;
    public GameObject nodeDialogGel;

    public ParticleSystem particlesDrag;

    public Transform[] transformArrayCh1;
    public Transform[] transformArrayCh2;
    /// <summary>
    /// Pool of ghost sprites used round-robin; ghostIndex is the next one to fade in.
    /// </summary>
    GameObject[] ghostPiecesArray;
    int ghostIndex;
    /// <summary>
    /// Indexed 0 to 2 below, so the scene is expected to hold at least three objects with the
    /// hubgrid tag.
    /// </summary>
    GameObject[] chapterGridsArray;

    PlayerState playerState;
    WalkDirection walkDirection;

    GameObject selectedPostcard;
    /// <summary>
    /// Set only by AutoLoadPostcard, and read by NodeArrivalDialogClearedCallback to decide whether
    /// to load the scene.
    /// </summary>
    bool visitPostcard;

    int currChapter = 1;

    /// <summary>
    /// Both ratios are positions along bezierPathRef, from 0 at its first transform to 1 at its
    /// last.
    /// </summary>
    float splineRatioCurrent;
    float splineRatioTarget;
    float splineNodeHitTol = 0.01f;
    /// <summary>
    /// Replaced by CreateChapterPath on every chapter change, so ratios saved earlier refer to
    /// whichever path was current when they were set.
    /// </summary>
    LTBezierPath bezierPathRef;

    /// <summary>
    /// Horizontal drag state, live from an empty-space press until release or a chapter change.
    /// </summary>
    float swipeVelocity;
    float swipeStartX;
    bool isSwiping;

    GameObject[] nodesArray;
    GameObject[] scoresArray;

    void Awake()
    {
        Debug.Log("HubLogicScript : Awake");
    }

    public enum PlayerState
    {
        PLAYER_STILL,
        PLAYER_MOVING
    }

    public enum WalkDirection
    {
        WALK_FORWARD,
        WALK_BACKWARD
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("HubLogicScript : Start");
        Debug.Log("HubLogicScript : A");
        ghostPiecesArray = GameObject.FindGameObjectsWithTag("ghostpiece");
        particlesDrag.GetComponent<Renderer>().sortingLayerName = "AboveSprites";

        chapterGridsArray = GameObject.FindGameObjectsWithTag("hubgrid");

        // Sorting by name lets index p stand for pack p, which holds as long as the node names
        // sort in pack order.
        nodesArray = GameObject.FindGameObjectsWithTag("nodepostcard").OrderBy(go => go.name).ToArray<GameObject>();
        scoresArray = GameObject.FindGameObjectsWithTag("nodescore").OrderBy(go => go.name).ToArray<GameObject>();
		Debug.Log("HubLogicScript : B");
		// A stored return id above 5 opens on chapter 2 with only the previous button usable; -1
		// and ids 0 to 5 stay on chapter 1.
		if (LevelProgressControl.control.postcardReturnId > 5)
		{
			currChapter = 2;
            prevButton.interactable = true;
            nextButton.interactable = false;
		}

		// The grids are shifted before the path is built, and the path then reads the chapter
		// transforms' current world positions.
		InitialGridsPosition(currChapter);
		CreateChapterPath(currChapter);
        Debug.Log("HubLogicScript : C");

        // Each entry of completeArray is added as a count of finished levels; for example, with 12
        // levels per pack, pack 1 sums indices 12 to 23.
        for (int p = 0; p < LevelProgressControl.NumberOfPacks; p++)
        {
            int packBaseIndex = p * LevelProgressControl.LevelsPerPack;
            int packCompleted = 0;
            for (int j = 0; j < LevelProgressControl.LevelsPerPack; j++)
            {
                int actualLevelIndex = packBaseIndex + j;
                packCompleted += LevelProgressControl.control.completeArray[(actualLevelIndex)];
            }

            // Enough finished levels in pack p make node p+1 available, and the last pack has no
            // next node to unlock.
            if (packCompleted>=LevelProgressControl.LevelsToUnlock && p<(LevelProgressControl.NumberOfPacks-1) )
            {
                nodesArray[p+1].GetComponent<NodeSelectScript>().postcardNodeState = NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE;
            }
            
            // With this flag set, every node from 0 to NumberOfPacks-1 is made available, whatever
            // its counts.
            if(LevelProgressControl.control.iapUnlockLevels)
            {
                nodesArray[p].GetComponent<NodeSelectScript>().postcardNodeState = NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE;
            }
        
            // A node unlocked while handling pack p is checked when the loop reaches p+1, so it
            // gets its score sprite in the same pass.
            if(nodesArray[p].GetComponent<NodeSelectScript>().postcardNodeState == NodeSelectScript.PostcardNodeState.PCARD_LOCKED)
            {
                // SCORE_LOCK marks a locked node and SCORE_TICK a fully completed pack. Otherwise the
                // index is the count of levels still missing minus one, e.g. 12 per pack with 9
                // done gives index 2.
                nodesArray[p].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = nodesArray[p].GetComponent<NodeSelectScript>().scoreSprites[(int)NodeSelectScript.PostcardNodeScoreState.SCORE_LOCK];
            }
            else
            {
                if(packCompleted==LevelProgressControl.LevelsPerPack)
                {
                    nodesArray[p].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = nodesArray[p].GetComponent<NodeSelectScript>().scoreSprites[(int)NodeSelectScript.PostcardNodeScoreState.SCORE_TICK];
                }
                else
                {
                    nodesArray[p].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = nodesArray[p].GetComponent<NodeSelectScript>().scoreSprites[LevelProgressControl.LevelsPerPack - packCompleted-1];
                }
            }
        }
        Debug.Log("HubLogicScript : D");
        // Node 0 keeps its own sprite; only nodes from 1 up are swapped to the available art.
        for (int p = 1; p < LevelProgressControl.NumberOfPacks; p++)
        {
            if (nodesArray[p].GetComponent<NodeSelectScript>().postcardNodeState == NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE)
            {
                nodesArray[p].GetComponent<SpriteRenderer>().sprite = nodesArray[p].GetComponent<NodeSelectScript>().pcAvailableSprite;
            }
        }
		Debug.Log("HubLogicScript : E");
		// With no return id the marker keeps its scene position and playerState keeps its default,
		// PLAYER_STILL.
		if (LevelProgressControl.control.postcardReturnId != -1)
		{
			// The ratio comes from the node itself, so the equality test in Update sees the marker
			// as already on this node.
			splineRatioCurrent = nodesArray[LevelProgressControl.control.postcardReturnId].GetComponent<NodeSelectScript>().refSplineRatio;
			bezierPathRef.place2d(playerMarker.transform, splineRatioCurrent);
			playerMarker.transform.rotation = Quaternion.identity;
			playerState = PlayerState.PLAYER_STILL;
		}
        Debug.Log("HubLogicScript : F");
        // A missing key reads as 0, so the first node plays its scale hint until something stores
        // a value of 1 or more.
        int hintShown = PlayerPrefs.GetInt("SuggestHint",0);
        if(hintShown<1)
        {
            nodesArray[0].GetComponent<NodeSelectScript>().PlayScale();
        }
        // A non-menu track that is playing is faded out with the menu track queued after it; if
        // the menu track is already playing it is left alone, and if nothing is playing the menu
        // track starts at once.
        if(MusicMgr.musicMgr.m_audioTrackSrc.isPlaying)
        {
            if(MusicMgr.musicMgr.currentTrack!= MusicMgr.MusicTracks.MUSIC_MENU)
            {
                MusicMgr.musicMgr.PreparePendingTrack((int)MusicMgr.MusicTracks.MUSIC_MENU, true);
                MusicMgr.musicMgr.FadeOutTrack();
            }
        }
        else
        {
            MusicMgr.musicMgr.PlayTrack((int)MusicMgr.MusicTracks.MUSIC_MENU, true);
        }
        Debug.Log("HubLogicScript : G");
    }

    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                // On Android the back key arrives as Escape; the return skips the rest of this
                // frame.
                SceneManager.LoadScene("Main-Menu");
                return;
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector2 clickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-direction cast acts as a point test for any 2D collider under the tap.
            RaycastHit2D hit = Physics2D.Raycast(clickPos, Vector2.zero, 20.0f);

            // Returning here leaves Update, so this frame's drag and walking steps are skipped as
            // well.
            if (nodeDialog.GetComponent<NodeDialogScript>().dialogSlideState == NodeDialogScript.DialogSlideState.SLIDE_ONSCREEN)
            {
                return;
            }

            // A press on neither UI nor a collider starts the drag effect, shows a ghost piece and
            // begins swipe tracking.
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() && !hit)
            {               
                particlesDrag.Play();
                ghostPiecesArray[ghostIndex].GetComponent<GhostFadeScript>().BeginFadeIn(clickPos.x, clickPos.y);
                ghostIndex++;
                // Wraps the pool, e.g. with 3 pieces the order is 0, 1, 2, 0.
                ghostIndex %= ghostPiecesArray.Length;
                AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_NULLPRESS);

                swipeStartX = clickPos.x;
                swipeVelocity = 0;
                isSwiping = true;

            }

            if (hit && hit.transform.gameObject.tag == "nodepostcard")
            {
                if (hit.transform.gameObject.GetComponent<NodeSelectScript>().postcardNodeState == NodeSelectScript.PostcardNodeState.PCARD_LOCKED)
                {
                    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_NODE_NOT_AVAILABLE);
                    return;
                }
                else
                {
                    // An exact float match works because arrival and Start set splineRatioCurrent
                    // straight to the node's refSplineRatio.
                    if (splineRatioCurrent == hit.transform.gameObject.GetComponent<NodeSelectScript>().refSplineRatio)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("Already there!");
                        }

                        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_SELECT_LEVEL);
                        LevelProgressControl.control.puzzleReturnId = -1;
                        SceneManager.LoadScene(hit.transform.gameObject.GetComponent<NodeSelectScript>().targetPostcardSceneName);
                        return;
                    }
                    else
                    {
                        PrepareSplineWalk(hit.transform.gameObject.GetComponent<NodeSelectScript>().refSplineRatio);
                        selectedPostcard = hit.transform.gameObject;
                        // Registered on every walk so that the dialog's finish slide reports back
                        // for the selected node.
                        nodeDialog.GetComponent<NodeDialogScript>().finishSlideCallback = NodeArrivalDialogClearedCallback;
                        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_WALK);
                    }
                }
            }
        }

        if (Input.GetMouseButton(0))
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // The drag effect is started only by an empty-space press, so drags that begin on a
            // node or on UI neither move it nor swipe.
            if (particlesDrag.isPlaying)
            {
                particlesDrag.transform.position = new Vector3(mousePos.x, mousePos.y, particlesDrag.transform.position.z);

                if (isSwiping)
                {
                    // Positive when the pointer moves left. Example: 0.5 units in a 1/60 s frame
                    // gives 30, which is over 20, so ChapterNext runs.
                    float swipeDiff = swipeStartX - mousePos.x;
                    swipeVelocity = swipeDiff / Time.smoothDeltaTime;
                    Debug.Log("swipeVelocity : " + swipeVelocity);
                    // Velocity is measured between consecutive frames, not from the press point.
                    swipeStartX = mousePos.x;

                    // Both chapter methods clear isSwiping, so one press triggers at most one
                    // chapter change.
                    if (swipeVelocity > 20)
                    {
                        ChapterNext();
                    }
                    else if (swipeVelocity < -20)
                    {
                        ChapterPrevious();
                    }
                }

            }
        }


        if(Input.GetMouseButtonUp(0))
        {
            particlesDrag.Stop();
            if(isSwiping)
            {
                isSwiping = false;
            }
        }

        // Movement runs only while the ratio stays within 0..1.
        if (playerState == PlayerState.PLAYER_MOVING && splineRatioCurrent >= 0)
        {
            if (splineRatioCurrent <= 1)
            {
                if (walkDirection == WalkDirection.WALK_FORWARD)
                {
                    // Forward raises the ratio toward 1 and backward lowers it toward 0, one
                    // frame's step at a time.
                    splineRatioCurrent += (playerSpeed * Time.smoothDeltaTime);
                }
                else
                {
                    splineRatioCurrent -= (playerSpeed * Time.smoothDeltaTime);
                }

                bezierPathRef.place2d(playerMarker.transform, splineRatioCurrent);
                // The rotation reset after each placement keeps the marker upright.
                playerMarker.transform.rotation = Quaternion.identity;

                // The window is at least one frame's step wide, so the marker cannot step right
                // over the target: at speed 2 and 60 fps the step is about 0.033, over 0.01.
                if (Mathf.Abs(splineRatioCurrent - splineRatioTarget) < Mathf.Max(splineNodeHitTol, playerSpeed * Time.smoothDeltaTime))
                {
                    SplineArrivedAtTarget();
                }
            }
        }
    }

    /// <summary>
    /// Slides all three grids one screen to the left and switches the path once the 0.75 s
    /// animation ends. During the slide the buttons are disabled, the marker is hidden and a
    /// second swipe is ignored, so nothing else can start.
    /// </summary>
    public void ChapterNext()
    {
        if(isSwiping)
        {
            isSwiping=false;
        }

        if (currChapter >= 2 || IsInvoking("NextTransitionComplete"))
        {
            return;
        }

        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        backButton.interactable = false;
        nextButton.interactable = false;
        prevButton.interactable = false;

        playerMarker.GetComponent<Renderer>().enabled = false;
        playerMarker.GetComponent<Transform>().GetChild(0).GetComponent<Renderer>().enabled = false;
        // A walk on the old chapter's path ends here; the marker restarts on the new path.
        playerState = PlayerState.PLAYER_STILL;
        dustTrailParticles.Stop();

        chapterGridsArray[0].GetComponent<Animation>().Play("Slide-Left-16");
        chapterGridsArray[1].GetComponent<Animation>().Play("Slide-Left-16");
        chapterGridsArray[2].GetComponent<Animation>().Play("Slide-Left-16");

        Invoke("NextTransitionComplete", 0.75f);
    }

    /// <summary>
    /// Same sequence as ChapterNext in the other direction: the grids slide right, and the move is
    /// refused on chapter 1 or while PreviousTransitionComplete is still pending.
    /// </summary>
    public void ChapterPrevious()
    {
        if(isSwiping)
        {
            isSwiping=false;
        }

        // The IsInvoking check stops a second swipe or press from stacking another slide during
        // the 0.75 s delay.
        if (currChapter <= 1 || IsInvoking("PreviousTransitionComplete"))
        {
            return;
        }

        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);

        backButton.interactable = false;
        nextButton.interactable = false;
        prevButton.interactable = false;

        playerMarker.GetComponent<Renderer>().enabled = false;
        playerMarker.GetComponent<Transform>().GetChild(0).GetComponent<Renderer>().enabled = false;
        // A walk on the old chapter's path ends here; the marker restarts on the new path.
        playerState = PlayerState.PLAYER_STILL;
        dustTrailParticles.Stop();

        chapterGridsArray[0].GetComponent<Animation>().Play("Slide-Right-16");
        chapterGridsArray[1].GetComponent<Animation>().Play("Slide-Right-16");
        chapterGridsArray[2].GetComponent<Animation>().Play("Slide-Right-16");

        Invoke("PreviousTransitionComplete", 0.75f);
    }

    /// <summary>
    /// Runs after the slide: it advances the chapter, rebuilds the path from the new chapter's
    /// transforms, keeps the grid offsets, re-enables buttons except next on chapter 2, and shows
    /// the marker at ratio 0.
    /// </summary>
    void NextTransitionComplete()
    {
        Debug.Log("NextTransitionComplete");
        currChapter++;
        CreateChapterPath(currChapter);
        PostAnimationUpdate();

        backButton.interactable = true;
        nextButton.interactable = true;
        prevButton.interactable = true;

        if (currChapter == 2)
        {
            nextButton.interactable = false;
        }

        playerMarker.GetComponent<Renderer>().enabled = true;
        playerMarker.GetComponent<Transform>().GetChild(0).GetComponent<Renderer>().enabled = true;

        PlacePlayerAtStartPosition();
    }

    /// <summary>
    /// Mirror of NextTransitionComplete; it steps back a chapter and leaves prev disabled on
    /// chapter 1.
    /// </summary>
    void PreviousTransitionComplete()
    {
        Debug.Log("PreviousTransitionComplete");
        currChapter--;
        CreateChapterPath(currChapter);
        PostAnimationUpdate();

        backButton.interactable = true;
        nextButton.interactable = true;
        prevButton.interactable = true;

        if (currChapter == 1)
        {
            prevButton.interactable = false;
        }

        playerMarker.GetComponent<Renderer>().enabled = true;
        playerMarker.GetComponent<Transform>().GetChild(0).GetComponent<Renderer>().enabled = true;

        PlacePlayerAtStartPosition();
    }

    /// <summary>
    /// Moves each grid's parent to where the animation left the grid and zeroes the grid's local
    /// position, so the offset is kept in the parent and the grid is back at local zero for the
    /// next slide clip.
    /// </summary>
    void PostAnimationUpdate()
    {
        chapterGridsArray[0].transform.parent.position = chapterGridsArray[0].transform.position;
        chapterGridsArray[0].transform.localPosition = Vector3.zero;

        chapterGridsArray[1].transform.parent.position = chapterGridsArray[1].transform.position;
        chapterGridsArray[1].transform.localPosition = Vector3.zero;

        chapterGridsArray[2].transform.parent.position = chapterGridsArray[2].transform.position;
        chapterGridsArray[2].transform.localPosition = Vector3.zero;
    }

    public void GoBack()
    {
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
        SceneManager.LoadScene("Main-Menu");
    }

    /// <summary>
    /// An equal target picks backward, but the arrival window in Update then fires on the first
    /// frame.
    /// </summary>
    void PrepareSplineWalk(float targetRatio)
    {
        splineRatioTarget = targetRatio;

        if (splineRatioTarget > splineRatioCurrent)
        {
            walkDirection = WalkDirection.WALK_FORWARD;
        }
        else
        {
            walkDirection = WalkDirection.WALK_BACKWARD;
        }

        dustTrailParticles.Play();

        playerState = PlayerState.PLAYER_MOVING;
    }

    void SplineArrivedAtTarget()
    {
        // Snapping to the exact target keeps later taps on this node matching the equality test
        // that opens its scene.
        splineRatioCurrent = splineRatioTarget;
        bezierPathRef.place2d(playerMarker.transform, splineRatioCurrent);
        playerMarker.transform.rotation = Quaternion.identity;

        dustTrailParticles.Stop();

        playerState = PlayerState.PLAYER_STILL;

        // Only available nodes get the dialog; arriving elsewhere just stops the marker.
        if (selectedPostcard.GetComponent<NodeSelectScript>().postcardNodeState == NodeSelectScript.PostcardNodeState.PCARD_AVAILABLE)
        {
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_SELECT_LEVEL);
            AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_CHAPTER_SLIDE);
            nodeDialogText.GetComponent<TextMesh>().text = selectedPostcard.GetComponent<NodeSelectScript>().dialogRevealText;
            // The stored text holds literal backslash-n pairs, which are turned into real line
            // breaks here.
            nodeDialogText.GetComponent<TextMesh>().text = nodeDialogText.GetComponent<TextMesh>().text.Replace(@"\n", "\n");
            nodeDialog.GetComponent<NodeDialogScript>().SlideIn();

            nodeDialogGel.GetComponent<Animation>().Play("Fade-In-Gel");
            backButton.interactable = false;
            nextButton.interactable = false;
            prevButton.interactable = false;

            // Buttons stay disabled until AutoLoadPostcard runs two seconds later.
            Invoke("AutoLoadPostcard", 2.0f);
        }
    }

    /// <summary>
    /// Called both by the dialog when its slide finishes and by AutoLoadPostcard; it loads the
    /// scene only once visitPostcard is set.
    /// </summary>
    void NodeArrivalDialogClearedCallback()
    {
        Debug.Log("Dialog cleared callback");
        if (visitPostcard)
        {
            LevelProgressControl.control.puzzleReturnId = -1;
            SceneManager.LoadScene(selectedPostcard.GetComponent<NodeSelectScript>().targetPostcardSceneName);
        }
    }

    void PlacePlayerAtStartPosition()
    {
        // Ratio 0 is the first transform of the current chapter's path.
        splineRatioCurrent = 0;
        bezierPathRef.place2d(playerMarker.transform, splineRatioCurrent);
        playerMarker.transform.rotation = Quaternion.identity;
    }

    void AutoLoadPostcard()
    {
        // If the dialog has left the screen within the two seconds, nothing loads and the buttons
        // stay as they are.
        if (nodeDialog.GetComponent<NodeDialogScript>().dialogSlideState == NodeDialogScript.DialogSlideState.SLIDE_ONSCREEN)
        {
            visitPostcard = true;
            backButton.interactable = true;
            nextButton.interactable = true;
            prevButton.interactable = true;
            NodeArrivalDialogClearedCallback();
        }
    }

    /// <summary>
    /// Chapter numbers other than 1 and 2 fall back to the chapter 1 transforms.
    /// </summary>
    void CreateChapterPath(int chapterNum)
    {
        Vector3[] path;
        Transform[] chapterTransformArray;

        if(chapterNum ==1)
        {
            chapterTransformArray = transformArrayCh1;
        }
        else if ( chapterNum == 2)
        {
            chapterTransformArray = transformArrayCh2;
        }
        else
        {
            chapterTransformArray = transformArrayCh1;
        }

        // Each neighbouring pair of transforms becomes one four-point segment with control points
        // on its ends, so every leg is a straight line; for example, 6 transforms give 5 segments
        // and 20 points. At least two transforms are needed.
        path = new Vector3[(chapterTransformArray.Length - 1) * 4];
        int pathIndex = 0;

        for (int i = 0; i < chapterTransformArray.Length - 1; i++)
        {
            path[pathIndex] = chapterTransformArray[i].position;
            pathIndex++;
            path[pathIndex] = chapterTransformArray[i].position;
            pathIndex++;
            path[pathIndex] = chapterTransformArray[i + 1].position;
            pathIndex++;
            path[pathIndex] = chapterTransformArray[i + 1].position;
            pathIndex++;
        }

        bezierPathRef = null;
        bezierPathRef = new LTBezierPath(path);
    }

    /// <summary>
    /// Chapter 2 shifts each grid's parent 16 units left in its own space; chapter 1 and other
    /// values leave the grids where they are.
    /// </summary>
    void InitialGridsPosition(int chapterNum)
    {
        if(chapterNum==1)
        {
			
        }
		else if(chapterNum==2)
		{
			chapterGridsArray[0].transform.parent.transform.Translate(-16, 0, 0);
			chapterGridsArray[1].transform.parent.transform.Translate(-16, 0, 0);
			chapterGridsArray[2].transform.parent.transform.Translate(-16, 0, 0);
		}
		else
		{
			
		}
    }

}
