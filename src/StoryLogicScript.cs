/*
 * Runs a timed story scene as a chain of coroutines that take turns with drag-and-drop puzzle
 * phases. Each schedule coroutine shows or animates images, then sets storyMode to a play mode.
 * Update passes input to ProcessPlayGlobe or ProcessPlayMulti only while a play mode is set. When
 * a puzzle is finished, the processing method sets storyMode back to MODE_STORY and starts the
 * next schedule, so input is ignored while a sequence plays. The order is schedule 1, globe drag,
 * schedule 2, four-piece drag, schedule 3, cat drag, then schedule 4, which shows the next button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class StoryLogicScript : MonoBehaviour
{
  /// <summary>
  /// Public references that this class never assigns. Start hides part1Img through dragPtrImg, and
  /// the schedules later switch on their Renderers and play their Animations by clip name.
  /// </summary>
  public GameObject part1Img;
  public GameObject globeImg;
  public GameObject globeOutlineImg;
  public GameObject part2Img;
  public GameObject part3Img;
  // Story STAGE 1
  public GameObject part4Img;
  public GameObject part5Img;
  public GameObject part6Img;
  public GameObject dragPtrImg;
  public GameObject p1Img;
  public GameObject p2Img;
  public GameObject p3Img;
  public GameObject p4Img;
  public GameObject p1outlineImg;
  public GameObject p2outlineImg;
  public GameObject p3outlineImg;
  public GameObject p4outlineImg;
  // Story STAGE 2
  public GameObject catOutlineImg;
  public GameObject catP1Img;
  public GameObject catP2Img;
  public GameObject catP3Img;
  public GameObject catP4Img;
  /// <summary>
  /// Snap destinations for the cat pieces. ProcessPlayMulti picks one from the digit in the grabbed
  /// piece's name.
  /// </summary>
  public GameObject catP1Target;
  public GameObject catP2Target;
  public GameObject catP3Target;
  public GameObject catP4Target;
  public GameObject catSlitherImgTop;
  public GameObject catSlitherImgBottom;
  public GameObject buttonSkip;
  public GameObject buttonNext;
  /// <summary>
  /// The story pair plays until the cat puzzle is solved. Then it is stopped and hidden, and the
  /// Kitzel pair is started.
  /// </summary>
  public ParticleSystem particlesStoryFG;
  public ParticleSystem particlesStoryBG;
  public ParticleSystem particlesKitzelFG;
  public ParticleSystem particlesKitzelBG;

  //references
  private StorySequenceMode   storyMode;
  public enum StorySequenceMode {
    MODE_STORY,
    MODE_PLAY_GLOBE,
    MODE_PLAY_MULTI,
    MODE_PLAY_CAT
  }

  /// <summary>
  /// Null whenever nothing is held. A press only grabs a new piece while this is null.
  /// </summary>
  private GameObject selectedPiece;
  /// <summary>
  /// Snap point for the piece being dragged in the multi and cat phases. It is set again on every
  /// grab.
  /// </summary>
  private Vector3 targetPosition = Vector3.zero;
  private bool isDragging;
  /// <summary>
  /// Pieces snapped in the current phase. Four ends a phase, and schedule 3 resets it to 0 so the
  /// cat phase counts again from zero.
  /// </summary>
  private int numCorrect;

  void Start()
  {
    part1Img.GetComponent<Renderer>().enabled = false;
    globeImg.GetComponent<Renderer>().enabled = false;
    globeOutlineImg.GetComponent<Renderer>().enabled = false;
    part2Img.GetComponent<Renderer>().enabled = false;
    part3Img.GetComponent<Renderer>().enabled = false;
    part4Img.GetComponent<Renderer>().enabled = false;
    part5Img.GetComponent<Renderer>().enabled = false;
    part6Img.GetComponent<Renderer>().enabled = false;
    dragPtrImg.GetComponent<Renderer>().enabled = false;

    // A missing key reads as 0. On the first run the skip button stays hidden and the key is
    // stored as 1, so every later visit shows the button.
    int iPref = PlayerPrefs.GetInt("Story Skip", 0);
    Debug.Log("StoryLogicScript : Story Skip Pref : " + iPref);
    if (iPref < 1)
    {
      // Hide the button
      buttonSkip.SetActive(false);
      // Skimming time
      PlayerPrefs.SetInt("Story Skip", 1);
      PlayerPrefs.Save();
    }

    // Coroutines here are started by name string, so renaming a schedule method needs every
    // matching string changed too.
    StartCoroutine("StartSequenceSchedule1");
  }

  void Update()
  {
    // On Android, Escape leaves for the main menu before any puzzle input is handled in this
    // frame.
    if (Application.platform == RuntimePlatform.Android &&
        Input.GetKey(KeyCode.Escape))
    {
      SceneManager.LoadScene("Main-Menu");
      return;
    }

    switch (storyMode)
    {
      case StorySequenceMode.MODE_PLAY_GLOBE:
        ProcessPlayGlobe();
        break;
      case StorySequenceMode.MODE_PLAY_MULTI:
      case StorySequenceMode.MODE_PLAY_CAT:
        ProcessPlayMulti();
        break;
      default:
        break;
    }
  }

  private void ProcessPlayGlobe()
  {
    // A press only picks something up when no piece is held, so a second touch can't steal the
    // drag.
    if (Input.GetMouseButtonDown(0) && selectedPiece == null)
    {
      Vector2 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

      // With a zero direction, the ray only finds a collider lying under the pressed point.
      RaycastHit2D hitInfo = Physics2D.Raycast(rayPos, Vector2.zero, 20.0f);
      if (hitInfo)
      {
        // Only the object named exactly Story-Globe can be grabbed in this phase.
        if (hitInfo.transform.name == "Story-Globe")
        {
          selectedPiece = hitInfo.transform.gameObject;
          AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_FROM_TRAY);
        }
      }

      if (selectedPiece != null)
      {
        isDragging = true;
      }
    }

    // Releasing anywhere short of the snap range drops the piece where it is, and it can be
    // grabbed again.
    if (Input.GetMouseButtonUp(0))
    {
      if (selectedPiece != null)
      {
        isDragging = false;
        selectedPiece = null;
      }
    }

    if (isDragging)
    {
      if (selectedPiece != null)
      {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0.0f;
        // Keeps the dragged piece inside a fixed world rectangle, x -7 to 7 and y -12 to 9.
        pos.x = Mathf.Clamp(pos.x, -7f, 7f);
        pos.y = Mathf.Clamp(pos.y, -12f, 9f);
        selectedPiece.transform.position = pos;

        // Snap test. A globe dropped 0.8 units from the outline snaps; one at 1.0 or more stays
        // under the pointer.
        if (Vector3.Distance(selectedPiece.transform.position, globeOutlineImg.transform.position) < 1.0f)
        {
          selectedPiece.transform.position = globeOutlineImg.transform.position;
          isDragging = false;
          selectedPiece = null;
          dragPtrImg.GetComponent<Animation>().Stop();
          dragPtrImg.GetComponent<Renderer>().enabled = false;
          // Input is switched off before schedule 2 starts, so later frames in its one-second wait
          // don't run the globe logic again.
          storyMode = StorySequenceMode.MODE_STORY;
          AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_TO_GRID);

          StartCoroutine("StartSequenceSchedule2");
        }
      }
    }
  }

  private void ProcessPlayMulti()
  {
    if (Input.GetMouseButtonDown(0) && selectedPiece == null)
    {
      Vector2 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

      RaycastHit2D hitInfo = Physics2D.Raycast(rayPos, Vector2.zero, 20.0f);
      if (hitInfo)
      {
        // The mode decides which names can be grabbed: "piece" names during the four-object
        // puzzle, "Cat" names during the cat puzzle.
        if (storyMode == StorySequenceMode.MODE_PLAY_MULTI)
        {
          if (hitInfo.transform.name.Contains("piece"))
          {
            selectedPiece = hitInfo.transform.gameObject;
            selectedPiece.GetComponent<SpriteRenderer>().sortingOrder = 1;

            // The digit checks are independent. A name with two digits, such as piece12, ends on
            // the later match (p2), and a name with no digit keeps the previous targetPosition.
            if (hitInfo.transform.name.Contains("1"))
            {
              // Target is p1outlineImg
              targetPosition = p1outlineImg.transform.position; 
            }
            if (hitInfo.transform.name.Contains("2"))
            {
              // Target is p2outlineImg
              targetPosition = p2outlineImg.transform.position;
            }
            if (hitInfo.transform.name.Contains("3"))
            {
              // Target is p3outlineImg
              targetPosition = p3outlineImg.transform.position;
            }
            if (hitInfo.transform.name.Contains("4"))
            {
              // Target is p4outlineImg
              targetPosition = p4outlineImg.transform.position;
            }
          }
        }
        else if (storyMode == StorySequenceMode.MODE_PLAY_CAT)
        {
          if (hitInfo.transform.name.Contains("Cat"))
          {
            selectedPiece = hitInfo.transform.gameObject;
            selectedPiece.GetComponent<SpriteRenderer>().sortingOrder = 1;

            if (hitInfo.transform.name.Contains("1"))
            {
              // Target is catP1Target
              targetPosition = catP1Target.transform.position;
            }
            if (hitInfo.transform.name.Contains("2"))
            {
              // Target is catP2Target
              targetPosition = catP2Target.transform.position;
            }
            if (hitInfo.transform.name.Contains("3"))
            {
              // Target is catP3Target
              targetPosition = catP3Target.transform.position;
            }
            if (hitInfo.transform.name.Contains("4"))
            {
              // Target is catP4Target
              targetPosition = catP4Target.transform.position;
            }
          }
        }
        else
        {
          return;
        } //end if MODE_PLAY_MULTI else MODE_PLAY_CAT else
      }
      // Stays null when the hit object's name didn't match, so no sound plays and no drag starts.
      if (selectedPiece != null)
      {
        AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_FROM_TRAY);
        isDragging = true;
      }
    }

    if (Input.GetMouseButtonUp(0))
    {
      if (selectedPiece != null)
      {
        isDragging = false;
        selectedPiece = null;
      }
    }

    if (isDragging)
    {
      if (selectedPiece != null)
      {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0.0f;
        pos.x = Mathf.Clamp(pos.x, -7f, 7f);
        pos.y = Mathf.Clamp(pos.y, -12f, 9f);
        selectedPiece.transform.position = pos;

        // Same one-unit snap rule as the globe, but measured against the target picked at grab
        // time.
        if (Vector3.Distance(selectedPiece.transform.position, targetPosition) < 1.0f)
        {
          selectedPiece.transform.position = targetPosition;
          isDragging = false;
          AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PIECE_TO_GRID);
          numCorrect++;

          if (storyMode == StorySequenceMode.MODE_PLAY_CAT)
          {
            // In the cat phase, placing piece 1 reveals the top slither image and piece 2 the
            // bottom one. Pieces 3 and 4 reveal nothing.
            if (selectedPiece.transform.name.Contains("1"))
            {
              catSlitherImgTop.GetComponent<Renderer>().enabled = true;
            }
            if (selectedPiece.transform.name.Contains("2"))
            {
              catSlitherImgBottom.GetComponent<Renderer>().enabled = true;
            }
          }

          // Disabling the collider stops the zero-direction raycast from hitting this piece, so a
          // placed piece can't be picked up or counted twice.
          selectedPiece.GetComponent<SpriteRenderer>().sortingOrder = 0;
          selectedPiece.GetComponent<Collider2D>().enabled =  false;
          selectedPiece = null;

          // Four snaps finish a phase: multi goes on to schedule 3, and cat swaps the particle
          // sets and goes on to schedule 4.
          if (numCorrect >= 4)
          {
            if (storyMode == StorySequenceMode.MODE_PLAY_MULTI)
            {
              StartCoroutine("StartSequenceSchedule3");
            }
            else if (storyMode == StorySequenceMode.MODE_PLAY_CAT)
            {
              particlesStoryBG.Stop();
              particlesStoryFG.Stop();
              particlesStoryBG.GetComponent<Renderer>().enabled = false;
              particlesStoryFG.GetComponent<Renderer>().enabled = false;
              particlesKitzelFG.Play();
              particlesKitzelBG.Play();
              StartCoroutine("StartSequenceSchedule4");
            }
            // Input stops here, so nothing can be grabbed while the next schedule runs.
            storyMode = StorySequenceMode.MODE_STORY;
          }
        }
      }
    }
  }

  /// <summary>
  /// After one second shows part 1, after another shows the globe, its outline and the animated
  /// drag pointer, then hands input to the globe puzzle.
  /// </summary>
  IEnumerator StartSequenceSchedule1()
  {
    yield return new WaitForSeconds(1.0f);

    // Show Part 1 image
    part1Img.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    // Show globe image
    globeImg.GetComponent<Renderer>().enabled = true;
    globeOutlineImg.GetComponent<Renderer>().enabled = true;
    dragPtrImg.GetComponent<Renderer>().enabled = true;
    dragPtrImg.GetComponent<Animation>().Play("Drag-Globe");

    storyMode = StorySequenceMode.MODE_PLAY_GLOBE;
  }

  /// <summary>
  /// Slides the globe and its outline to the centre, shows part 2, then after one more second shows
  /// the four pieces and outlines and opens the multi puzzle.
  /// </summary>
  IEnumerator StartSequenceSchedule2()
  {
    yield return new WaitForSeconds(1.0f);

    globeImg.GetComponent<Animation>().Play("Slide-Globe-Centre");
    globeOutlineImg.GetComponent<Animation>().Play("Slide-Globe-Centre");

    // Show Part 2 image
    part2Img.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    // Fade in Pieces
    p1Img.GetComponent<Renderer>().enabled = true;
    p2Img.GetComponent<Renderer>().enabled = true;
    p3Img.GetComponent<Renderer>().enabled = true;
    p4Img.GetComponent<Renderer>().enabled = true;
    p1outlineImg.GetComponent<Renderer>().enabled = true;
    p2outlineImg.GetComponent<Renderer>().enabled = true;
    p3outlineImg.GetComponent<Renderer>().enabled = true;
    p4outlineImg.GetComponent<Renderer>().enabled = true;

    storyMode = StorySequenceMode.MODE_PLAY_MULTI;
  }

  /// <summary>
  /// Takes about ten seconds in all. It slides the placed pieces, shows part 3, shakes the camera
  /// while clearing the earlier images, brings in part 4, then sets up the cat puzzle.
  /// </summary>
  IEnumerator StartSequenceSchedule3()
  {
    yield return new WaitForSeconds(1.0f);

    // Slide pieces
    p1Img.GetComponent<Animation>().Play("Slide-Object1-Middle");
    p2Img.GetComponent<Animation>().Play("Slide-Object2-Middle");
    p3Img.GetComponent<Animation>().Play("Slide-Object3-Middle");
    p4Img.GetComponent<Animation>().Play("Slide-Object4-Middle");
    p1outlineImg.GetComponent<Animation>().Play("Slide-Object1-Middle");
    p2outlineImg.GetComponent<Animation>().Play("Slide-Object2-Middle");
    p3outlineImg.GetComponent<Animation>().Play("Slide-Object3-Middle");
    p4outlineImg.GetComponent<Animation>().Play("Slide-Object4-Middle");

    yield return new WaitForSeconds(1.0f);

    // Show Part 3 image
    part3Img.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    // The shake runs as its own coroutine, so the clearing calls below run at the same time
    // instead of waiting for it.
    StartCoroutine("StartCameraShakeSchedule");

    // Clear everything...
    globeImg.GetComponent<StoryClearPieceScript>().BeginClear();
    globeOutlineImg.GetComponent<StoryClearPieceScript>().BeginClear();
    part1Img.GetComponent<StoryClearPieceScript>().BeginClear();
    part2Img.GetComponent<StoryClearPieceScript>().BeginClear();
    part3Img.GetComponent<StoryClearPieceScript>().BeginClear();
    p1Img.GetComponent<StoryClearPieceScript>().BeginClear();
    p2Img.GetComponent<StoryClearPieceScript>().BeginClear();
    p3Img.GetComponent<StoryClearPieceScript>().BeginClear();
    p4Img.GetComponent<StoryClearPieceScript>().BeginClear();
    p1outlineImg.GetComponent<StoryClearPieceScript>().BeginClear();
    p2outlineImg.GetComponent<StoryClearPieceScript>().BeginClear();
    p3outlineImg.GetComponent<StoryClearPieceScript>().BeginClear();
    p4outlineImg.GetComponent<StoryClearPieceScript>().BeginClear();

    yield return new WaitForSeconds(3.0f);

    // Fade in Part 4 image
    part4Img.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    // Slide up Part 4 image
    part4Img.GetComponent<Animation>().Play("Slide-Story-Up");

    yield return new WaitForSeconds(2.0f);

    // Fade in catOutlineImg
    catOutlineImg.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    // Fade in Cat pieces
    catP1Img.GetComponent<Renderer>().enabled = true;
    catP2Img.GetComponent<Renderer>().enabled = true;
    catP3Img.GetComponent<Renderer>().enabled = true;
    catP4Img.GetComponent<Renderer>().enabled = true;

    // Colliders are enabled here so the raycast in ProcessPlayMulti can hit the cat pieces.
    catP1Img.GetComponent<Collider2D>().enabled = true;
    catP2Img.GetComponent<Collider2D>().enabled = true;
    catP3Img.GetComponent<Collider2D>().enabled = true;
    catP4Img.GetComponent<Collider2D>().enabled = true;

    storyMode = StorySequenceMode.MODE_PLAY_CAT;
    // Reset after the mode switch. The multi phase left this at 4, which would otherwise end the
    // cat phase on its first snap.
    numCorrect = 0;
  }

  // Final Sequence
  IEnumerator StartSequenceSchedule4()
  {
    // Shows part 5 with the Kitzel clip, then part 6 a second later, and a second after that
    // activates the next button.
    yield return new WaitForSeconds(1.0f);

    // Chop chop chop
    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_INTRO_KITZEL);

    part5Img.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    part6Img.GetComponent<Renderer>().enabled = true;

    yield return new WaitForSeconds(1.0f);

    buttonNext.SetActive(true);
  }

  /// <summary>
  /// Shakes the camera for about two seconds: the amplitude climbs from 0 to 1 in steps of 0.05,
  /// each lasting 0.05 seconds, then falls back again.
  /// </summary>
  IEnumerator StartCameraShakeSchedule()
  {
    float t = 0.0f;
    
    Vector3 camOrigin = Camera.main.transform.position;
    Vector3 camOffset = Vector3.zero;

    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_SOMETHING_HAPPENED);
    
    while (t < 1.0f)
    {
      // The offset is scaled by t. At t = 0.5 each axis moves a random amount between -0.5 and 0.5
      // world units from the starting position.
      camOffset.x = Random.Range(-1.0f, 1.0f) * t;
      camOffset.y = Random.Range(-1.0f, 1.0f) * t;
      Camera.main.transform.position = camOrigin + camOffset;
      t += 0.05f;
      yield return new WaitForSeconds(0.05f);
    }

    t = 1.0f;
    while (t > 0.0f)
    {
      camOffset.x = Random.Range(-1.0f, 1.0f) * t;
      camOffset.y = Random.Range(-1.0f, 1.0f) * t;
      Camera.main.transform.position = camOrigin + camOffset;
      t -= 0.05f;
      yield return new WaitForSeconds(0.05f);
    }

    // Tidy up.
    Camera.main.transform.position = camOrigin;
  }

  /// <summary>
  /// Plays the button sound and loads the Hub scene at once, leaving any running schedule behind.
  /// </summary>
  public void SkipScene()
  {
    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_PRESS_BUTTON);
    SceneManager.LoadScene("Hub");
  }
}
