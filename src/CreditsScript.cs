/*
 * Drives the credits screen input. Each new press not over a UI element plays the drag particles
 * and fades in the next ghost piece at the press point, cycling through every object tagged
 * "ghostpiece". Holding moves the particles with the pointer, and releasing stops them. The
 * Android back key returns to Options.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class CreditsScript : MonoBehaviour {

	public ParticleSystem particlesDrag;
	private GameObject[] ghostPiecesArray;
	private int ghostIndex;

	// Use this for initialization
	void Start () {

		ghostPiecesArray = GameObject.FindGameObjectsWithTag("ghostpiece");
		particlesDrag.GetComponent<Renderer>().sortingLayerName = "AboveSprites";
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape)) {

			SceneManager.LoadScene("Options");
			return;

		}

		if (Input.GetMouseButtonDown(0) && (!EventSystem.current.IsPointerOverGameObject()))  {

			Vector2 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			particlesDrag.Play();
			ghostPiecesArray[ghostIndex].GetComponent<GhostFadeScript>().BeginFadeIn(worldPos.x,worldPos.y);
			ghostIndex++;
			// The modulo reuses the pieces in turn; with four pieces the index runs 0, 1, 2, 3, 0.
			ghostIndex %= ghostPiecesArray.Length;

		}

		if (Input.GetMouseButton(0)) {	

			Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if  (particlesDrag.isPlaying)
				particlesDrag.transform.position = new Vector3 (worldPos.x, worldPos.y,particlesDrag.transform.position.z);

		}

		if (Input.GetMouseButtonUp(0))  {
		
			particlesDrag.Stop();

		}
			 
	}

	public void GotoOptions () {
		SceneManager.LoadScene("Options");
	}

}
