using UnityEngine;
using System.Collections;

public class StoryClearPieceScript : MonoBehaviour {

	public Vector2 clearVector;
	float rotAngle; // between -10 and 10 degrees
	
	// Use this for initialization
	void Start () {
		
		rotAngle = Random.Range(-10.0f, 10.0f);
		
	}
	
		
	public void BeginClear()
	{
	
		StartCoroutine("ClearSchedule") ;
	
	}

	/// <summary>
	/// A random 0–1 s delay staggers pieces. Then about 20 steps of 0.1 s each rotate by rotAngle
	/// and move further along clearVector, in world space, each step as t grows. Afterwards the
	/// piece is deactivated.
	/// </summary>
	IEnumerator ClearSchedule()
	{

		yield return new WaitForSeconds(Random.Range(0.0f, 1.0f));
		
		float t = 0.0f;
		while (t < 2.0f)
		{
			transform.Rotate(0.0f, 0.0f, rotAngle);
			transform.position += new Vector3(clearVector.x * 0.1f * t, clearVector.y * 0.1f * t, 0.0f);
		
			yield return new WaitForSeconds(0.1f);
			t += 0.1f;
		} 
		
		gameObject.SetActive(false);
	}

}
