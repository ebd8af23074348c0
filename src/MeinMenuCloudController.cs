/*
 * Scrolls a background cloud left by speed world units every 0.03 seconds; once it reaches
 * leftLimit it jumps to rightLimit's x and a new coroutine starts the loop again. With speed 0.01
 * that is about 0.33 units per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeinMenuCloudController : MonoBehaviour {

	public float speed;
	public RectTransform leftLimit;
	public RectTransform rightLimit;

	void Start () 
	{
		StartCloud ();
	}

	void StartCloud()
	{
		StartCoroutine ("FlyingCloud");
	}

	IEnumerator FlyingCloud()
	{
		while (true)
		{		
			if (transform.position.x <= leftLimit.gameObject.transform.position.x)
			{
				// Assigning a Vector2 to position sets z to 0, here and in the move step.
				Vector2 pos = transform.position;
				pos.x = rightLimit.gameObject.transform.position.x;
				transform.position = pos;
				break;
			}

			Vector2 movedPos = transform.position;
			movedPos.x -= speed;
			gameObject.transform.position = movedPos;
			yield return new WaitForSeconds(Constants.DELAY_BETWEEN_FRAMES);
		}

		StartCloud ();
	}

}
