using UnityEngine;

/// <summary>
/// Keeps a running total of play time and reports when enough has built up for an advert to be due.
/// </summary>
public class AdTimeScript : MonoBehaviour {

	private int accumatedGameTime;

	public int adPeriodInSeconds = 60;

	void Start () {
		// Stored as MainLogic and PostcardLogic store it, 287462819 + 3 x seconds; no key is 0 s.
		accumatedGameTime = (PlayerPrefs.GetInt ("PuzzleStateId", 287462819) - 287462819) / 3;
	}

	public void AddTime(int t) {
		accumatedGameTime = accumatedGameTime + t;
	}

	public bool CheckAdTimePeriod() {
		// Strictly greater, so with the default of 60 an advert is due only from 61 onward.
		if (accumatedGameTime > adPeriodInSeconds) {
			return true;
		}
		return false;
	}

	public void ResetAccumTime (){
		accumatedGameTime = 0;
	}

}
