using UnityEngine;
using System;

/// <summary>
/// Persistent single keeper of the player's progress, kept like AudioMgr. It carries values from
/// one scene to the next and saves the progress, the hint pot and the purchases to PlayerPrefs.
/// </summary>
public class LevelProgressControl : MonoBehaviour {

	public static LevelProgressControl control; // singleton instance

	public const int NumberOfPacks = 12;	// postcards, six nodes per hub chapter
	public const int LevelsPerPack = 12;	// puzzles on one postcard
	public const int LevelsToUnlock = 8;	// puzzles of a pack that open the next one
	public const int HintPotMax = 99;
	public static int adPeriodInSeconds = 300;
	public const long CipherKey = 0x5C3A91E2B7D4L;	// hides the hint count in the saved data

	// Passed between scenes
	public string puzzleBasename;
	public string postcardOrigin;
	public int currentLevelId;
	public int postcardReturnId = -1;
	public int puzzleReturnId = -1;
	public bool isReturningFromLevel;

	// Saved: levels are pack-major, pack p level l at p * LevelsPerPack + l
	public int[] completeArray;
	public int[] starsArray;
	public int[] attemptsTakenArray;
	public int[] postcardCompleteStateArray;	// 0, 1 partial dialog shown, 2 complete
	public int hintPotCount;
	public bool iapUnlockLevels;
	public bool iapDisableAds;
	public int freeHintDay;	// day number the last free hint was collected

	// Use this for initialization
	void Awake () {

		if (control==null) {
			control = this;
			DontDestroyOnLoad(gameObject);
			LoadProgressData();
		} else if (this!=control) {
			Destroy (gameObject); // only one singleton
		}

	}

	public void SaveProgressData() {

		PlayerPrefs.SetString("completeArray", string.Join(",", completeArray));
		PlayerPrefs.SetString("starsArray", string.Join(",", starsArray));
		PlayerPrefs.SetString("attemptsTakenArray", string.Join(",", attemptsTakenArray));
		PlayerPrefs.SetString("postcardCompleteStateArray", string.Join(",", postcardCompleteStateArray));
		long tempValueL = hintPotCount ^ CipherKey;
		PlayerPrefs.SetString("PuzzleColorKey", tempValueL.ToString());
		PlayerPrefs.SetInt("iapUnlockLevels", iapUnlockLevels ? 1 : 0);
		PlayerPrefs.SetInt("iapDisableAds", iapDisableAds ? 1 : 0);
		PlayerPrefs.SetInt("freeHintDay", freeHintDay);
		PlayerPrefs.Save();

	}

	/// <summary>
	/// A key not saved yet gives a new game: no progress, 2 hints and nothing bought.
	/// </summary>
	public void LoadProgressData() {

		completeArray = LoadArray("completeArray", NumberOfPacks * LevelsPerPack);
		starsArray = LoadArray("starsArray", NumberOfPacks * LevelsPerPack);
		attemptsTakenArray = LoadArray("attemptsTakenArray", NumberOfPacks * LevelsPerPack);
		postcardCompleteStateArray = LoadArray("postcardCompleteStateArray", NumberOfPacks);
		string hintKey = PlayerPrefs.GetString("PuzzleColorKey", "");
		hintPotCount = (hintKey == "") ? 2 : (int)(long.Parse(hintKey) ^ CipherKey);
		iapUnlockLevels = PlayerPrefs.GetInt("iapUnlockLevels", 0) == 1;
		iapDisableAds = PlayerPrefs.GetInt("iapDisableAds", 0) == 1;
		freeHintDay = PlayerPrefs.GetInt("freeHintDay", 0);

	}

	int[] LoadArray(string key, int length) {

		int[] values = new int[length];
		string saved = PlayerPrefs.GetString(key, "");
		if (saved != "") {
			string[] col = saved.Split(',');
			for (int i = 0; i < length && i < col.Length; i++)
				values[i] = int.Parse(col[i]);
		}
		return values;

	}

	/// <summary>
	/// Clears the levels, stars, attempts and postcard states; the hints and purchases stay.
	/// </summary>
	public void ResetProgressData() {

		Array.Clear(completeArray, 0, completeArray.Length);
		Array.Clear(starsArray, 0, starsArray.Length);
		Array.Clear(attemptsTakenArray, 0, attemptsTakenArray.Length);
		Array.Clear(postcardCompleteStateArray, 0, postcardCompleteStateArray.Length);
		SaveProgressData();

	}

	public void RewardHintPot(int numHints) {

		hintPotCount = Mathf.Clamp(hintPotCount + numHints, 0, HintPotMax);
		SaveProgressData();

	}

	// True while no free hint has been collected today.
	public bool CheckHintPot() {

		return freeHintDay != Today();

	}

	public void IncrementHintPot() {

		freeHintDay = Today();
		RewardHintPot(1);

	}

	int Today() {

		return (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);

	}

}
