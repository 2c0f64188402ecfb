/*
 * Drops an object from startY onto targetY with three shrinking bounces, after revealing up to
 * three star sprites. StartBounce resets the motion and arms Update. Update then moves the object
 * along a rectified cosine until the angle reaches 450 degrees.
 */
using UnityEngine;

public class BounceToYPosition : MonoBehaviour {
	
	private bool isBouncing = false;
	private float angle;
	public float startY = 1.5f;
	public float targetY = 0.5f;
	public float bounceRate = 300.0f;
	public float bounceMax1 = 1.0f;
	public float bounceMax2 = 0.3f;
	public float bounceMax3 = 0.15f;

	GameObject [] starChild;
	
	private float bounceFactor = 1.0f;
	// Use this for initialization
	void Start () 
	{
		bounceFactor = bounceMax1;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!isBouncing)
			return;
		
		float y;
		// The height is targetY plus |cos(angle)| times the current factor. Because |cos| is zero
		// at 90 and 270, each bounce lands exactly on targetY. At angle 0 with bounceMax1 = 1.0,
		// the object sits at 1.5. X and z are pinned to 0.
		y = targetY + Mathf.Abs(Mathf.Cos(angle*Mathf.Deg2Rad))*bounceFactor;
		transform.position = new Vector3(0,y,0);
		angle += bounceRate*Time.smoothDeltaTime;

		// The first arc uses bounceMax1, the second uses bounceMax2 and the last uses bounceMax3.
		// At the default 300 degrees per second, the 450 stop comes after about 1.5 s.
		if (angle<90)
			bounceFactor = bounceMax1;
		else if (angle>=90 && angle <=270) 
			bounceFactor = bounceMax2;
		else 
			bounceFactor = bounceMax3;
		if (angle>=450)
			isBouncing = false;
		
	}
	
	public void StartBounce (int starsWon)
	{
		if (starsWon>=1) {
			Transform starTrans1 = transform.Find("Star1");
			if (starTrans1!=null) {
				starTrans1.gameObject.GetComponent<SpriteRenderer>().enabled = true;
			}
		}
		if (starsWon>=2) {
			Transform starTrans2 = transform.Find("Star2");
			if (starTrans2!=null) {
				starTrans2.gameObject.GetComponent<SpriteRenderer>().enabled = true;
			}
		}
		if (starsWon==3) {
			Transform starTrans3 = transform.Find("Star3");
			if (starTrans3!=null) {
				starTrans3.gameObject.GetComponent<SpriteRenderer>().enabled = true;
			}
		}



		angle = 0.0f;
		bounceFactor = bounceMax1;
		transform.position = new Vector3(0,startY,0);
		gameObject.SetActive(true);

		isBouncing = true;
	}
}
