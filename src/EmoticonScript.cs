/*
 * Shows a mood face sprite that reacts to the player's moves and touches. Correct, ValidButWrong
 * and Wrong shift a mood value clamped to 0..1 and count down turns. When the count reaches zero
 * and no face is showing, StartSwapEmoticon picks a face from the last move's result. It runs a
 * coroutine that shows the face after half a second and clears it two seconds later. isRunning
 * blocks new move-driven faces while one is on screen.
 */
using UnityEngine;
using System.Collections;

public class EmoticonScript : MonoBehaviour {

	/// <summary>
	/// These values index emoticonSprites, so the sprite array must follow this order;
	/// EMOTICON_NONE (4) is the sprite shown when no emote is active.
	/// </summary>
	public enum EmoticonType {
		
		EMOTICON_HAPPY,
		EMOTICON_SAD,
		EMOTICON_HEART,
		EMOTICON_INDECISION,
		EMOTICON_NONE,
		EMOTICON_CHEEKYTONGUE,
		EMOTICON_ANGRY
		
	}; 
	
	public enum LastMoveResult {
		
		MOVE_CORRECT,
		MOVE_VALID_WRONG,
		MOVE_ALL_WRONG
		
	};
	
	public Sprite[] emoticonSprites;
	
	public EmoticonType emoticonState = EmoticonType.EMOTICON_NONE;

	public float moodScale = 0.5f;
	public float moodStep = 0.25f;

	private int numEmoticons = 7;
	public  bool isRunning;
	private int turnsUntilEmote = 3;
	private int consecutiveWrongs;
	private LastMoveResult lastMoveState;

	// Use this for initialization
	void Start () {

		numEmoticons = System.Enum.GetNames(typeof(EmoticonType)).Length;
		// The int overload of Random.Range excludes the upper bound, so the first emote comes
		// after 1 to 3 moves.
		turnsUntilEmote = UnityEngine.Random.Range(1,4);
	
	}

	public int Touched() { // 0,1=cheekytongue, 2,3=heart, 4=indecision
	
		// Heart and cheeky tongue each have a 2 in 5 chance and indecision 1 in 5. The raw roll is
		// returned so the caller can react to the same pick.
		int rnd = UnityEngine.Random.Range(0,5);
		switch (rnd) {
		
			case 0: case 1:

				emoticonState = EmoticonType.EMOTICON_CHEEKYTONGUE; 	
			break;

			case 2:case 3:

				emoticonState = EmoticonType.EMOTICON_HEART; 	
			break;

			case 4:

				emoticonState = EmoticonType.EMOTICON_INDECISION; 	
			break;

		}

		StartCoroutine("ProcessSwapEmoticon");
		
		return rnd;
		
	}

	public void Correct() {

		moodScale += moodStep;
		moodScale = Mathf.Clamp(moodScale,0.0f,1.0f);
		lastMoveState = LastMoveResult.MOVE_CORRECT;
		// The counter keeps falling while an emote is running, so a count that passed zero then
		// fires on the next move after the emote ends.
		turnsUntilEmote--;
		if (!isRunning && turnsUntilEmote<=0)
			StartSwapEmoticon();

	}

	public void ValidButWrong() {
		
		consecutiveWrongs++;
		moodScale -= moodStep;
		moodScale = Mathf.Clamp(moodScale,0.0f,1.0f);
		lastMoveState = LastMoveResult.MOVE_VALID_WRONG;
		turnsUntilEmote--;
		if (!isRunning && turnsUntilEmote<=0)
			StartSwapEmoticon();

	}

	/// <summary>
	/// Same as ValidButWrong, but it records an all-wrong move and returns the new mood; for
	/// example, 0.5 - 0.25 gives 0.25.
	/// </summary>
	public float Wrong() {
		
		consecutiveWrongs++;
		moodScale -= moodStep;
		moodScale = Mathf.Clamp(moodScale,0.0f,1.0f);
		lastMoveState = LastMoveResult.MOVE_ALL_WRONG;
		turnsUntilEmote--;
		if (!isRunning && turnsUntilEmote<=0)
			StartSwapEmoticon();
		return moodScale;
		
	}

	public int GetWrongCount() {

		// Correct does not clear this count, so it only returns to zero through ResetWrongCount.
		return consecutiveWrongs;

	}

	public void ResetWrongCount() {

		consecutiveWrongs = 0;

	}

	public void Indecision() {

		emoticonState = EmoticonType.EMOTICON_INDECISION;
		StartCoroutine("ProcessSwapEmoticon");

	}

	public void Heart(bool clearAfterDisplay) { 
		
		emoticonState = EmoticonType.EMOTICON_HEART; 
		// Unlike the coroutine path, the heart is shown at once and isRunning is left unchanged.
		GetComponent<SpriteRenderer>().sprite = emoticonSprites[(int)emoticonState]; 
		if (clearAfterDisplay)
				Invoke("CancelEmoticons",1.0f); // warning, if game stops this never gets run again
 
	}

	public void CancelEmoticons() {
		
		// Stopping the coroutine skips its final step, so isRunning is cleared here instead.
		StopCoroutine("ProcessSwapEmoticon");
		isRunning = false;
		emoticonState = EmoticonType.EMOTICON_NONE;
		GetComponent<SpriteRenderer>().sprite = emoticonSprites[(int)emoticonState];
		
	}

	public void StartSwapEmoticon() {
		  
		// Set before the coroutine starts, so moves made during the half-second delay cannot start
		// a second emote.
		isRunning= true;
		int rnd = UnityEngine.Random.Range(0,2);
		//start up
		if (lastMoveState == LastMoveResult.MOVE_CORRECT) {
			if (rnd==0)
				emoticonState = EmoticonType.EMOTICON_HAPPY;
			else 
				emoticonState = EmoticonType.EMOTICON_CHEEKYTONGUE;
		}
		else if (lastMoveState == LastMoveResult.MOVE_VALID_WRONG) {
			if (rnd==0)
				emoticonState = EmoticonType.EMOTICON_INDECISION;
			else 
				emoticonState = EmoticonType.EMOTICON_SAD;
		} else if (lastMoveState == LastMoveResult.MOVE_ALL_WRONG) {
			if (rnd==0)
				emoticonState = EmoticonType.EMOTICON_ANGRY;
			else 
				emoticonState = EmoticonType.EMOTICON_SAD;
		}
		// The next move-driven emote comes after 2 to 5 more moves.
		turnsUntilEmote = UnityEngine.Random.Range(2,6);
		StartCoroutine("ProcessSwapEmoticon");

	}

	IEnumerator ProcessSwapEmoticon() {

		yield return new WaitForSeconds(0.5f);
		// The state is read only after the wait, so a state changed during the first half second
		// is the one shown.
		GetComponent<SpriteRenderer>().sprite = emoticonSprites[(int)emoticonState];
		yield return new WaitForSeconds(2f);
		
		// just return everything to normal
		emoticonState = EmoticonType.EMOTICON_NONE;
		GetComponent<SpriteRenderer>().sprite = emoticonSprites[(int)emoticonState];
 
		isRunning=false;

	}

}
