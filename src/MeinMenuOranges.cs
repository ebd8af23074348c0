/*
 * Animates one orange across the menu background. Fly activates the object, starts the fly
 * animation, places it on the limit line opposite its direction and sets a per-step offset. The
 * Flying coroutine adds that offset every 0.03 seconds until the orange passes the far limit, and
 * StopFly then stops the animation and deactivates the object. isFlying is true from Fly until
 * StopFly, so a caller can check whether the orange is busy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeinMenuOranges : MonoBehaviour 
{
	public bool isFlying {get; set;}
	public float speed = 0.02f;
	public MainMenuOrangeDirection direction;

	public RectTransform leftTopLimit;
	public RectTransform rightTopLimit;
	public RectTransform leftBottomLimit;
	public RectTransform rightBottomLimit;

	public RectTransform upLimit;
	public RectTransform downLimit;
	public RectTransform leftLimit;
	public RectTransform rightLimit;

	private Vector2 directionVector;

	private JKAnimation animationController;

	/// <summary>
	/// Start must have run before Fly, since Fly uses the animationController set here.
	/// </summary>
	void Start () 
	{
		animationController = GetComponent<JKAnimation> ();
		animationController.InitJKAnimation ();
	}

	public void Fly()
	{
		isFlying = true;
		gameObject.SetActive (true);
		animationController.StartNonIdleAnimation ("unic", "fly");
		// UP starts on downLimit's y at a random x between the bottom corner limits, and DOWN
		// mirrors that from upLimit. RIGHT and LEFT start on leftLimit or rightLimit at a random y
		// between that side's corner limits. Any other value leaves position and directionVector
		// unchanged.
		switch (direction) 
		{
		case MainMenuOrangeDirection.UP:
			transform.position = new Vector3 (Random.Range (leftBottomLimit.gameObject.transform.position.x,rightBottomLimit.gameObject.transform.position.x),
				downLimit.gameObject.transform.position.y, 1);
			// With the default speed 0.02 and a 0.03-second step, the orange moves about 0.67
			// units per second.
			directionVector = new Vector2 (0, speed);
			break;
		case MainMenuOrangeDirection.DOWN:
			transform.position = new Vector3 (Random.Range (leftTopLimit.gameObject.transform.position.x,rightTopLimit.gameObject.transform.position.x),
				upLimit.gameObject.transform.position.y, 1);
			directionVector = new Vector2 (0, -speed);
			break;
		case MainMenuOrangeDirection.RIGHT:
			transform.position = new Vector3 (leftLimit.gameObject.transform.position.x, 
				Random.Range (leftTopLimit.gameObject.transform.position.y,leftBottomLimit.gameObject.transform.position.y), 1);
			directionVector = new Vector2 (speed, 0);
			break;
		case MainMenuOrangeDirection.LEFT:
			transform.position = new Vector3 (rightLimit.gameObject.transform.position.x, 
				Random.Range (rightTopLimit.gameObject.transform.position.y,rightBottomLimit.gameObject.transform.position.y), 1);
			directionVector = new Vector2 (-speed, 0);
			break;
		default:
			break;
		}

		StartCoroutine ("Flying");
	}

	IEnumerator Flying()
	{
		while (true)
		{

			Vector3 pos = transform.position;
			pos += (Vector3)directionVector;
			transform.position = pos;
			// Only the limit that matches the current direction is tested, so an UP orange stops
			// once its y passes upLimit's y.
			if (
				(direction == MainMenuOrangeDirection.UP && pos.y > upLimit.gameObject.transform.position.y) ||
				(direction == MainMenuOrangeDirection.DOWN && pos.y < downLimit.gameObject.transform.position.y) ||
				(direction == MainMenuOrangeDirection.RIGHT && pos.x > rightLimit.gameObject.transform.position.x) ||
				(direction == MainMenuOrangeDirection.LEFT && pos.x < leftLimit.gameObject.transform.position.x)
			)
			{
				StopFly ();
			}

			yield return new WaitForSeconds(Constants.DELAY_BETWEEN_FRAMES);

		}

	}

	private void StopFly()
	{
		isFlying = false;

		StopCoroutine ("Flying");
		animationController.StopFinalAnimation ();
		gameObject.SetActive (false);

	}
}
