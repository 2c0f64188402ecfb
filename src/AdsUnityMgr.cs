using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Single persistent owner of the advert system; duplicates created by later scene loads remove
/// themselves.
/// </summary>
public class AdsUnityMgr : MonoBehaviour {

	public static AdsUnityMgr adMgr; // singleton
	
	// Use this for initialization
	void Awake () {
		
		if (Debug.isDebugBuild) Debug.Log ("AdsUnityMgr : Awake()");
		
		// set up singleton, do not destroy
		if (adMgr == null) {
			// The first instance survives scene loads, so only it ever runs InitAdSystem.
			DontDestroyOnLoad(gameObject);
			adMgr = this;
			InitAdSystem ();
		}
		else if (adMgr != this) {
			Destroy (gameObject);    
		}

	}

	void InitAdSystem (){



	}

}
