/*
 * Plays a one-shot animation at a given position and then destroys its own GameObject.
 */
using UnityEngine;

public class PylController : MovieClipBase
{
	/// <summary>
	/// Prepares the clip hidden, with each child's HD sprite set, ready for StartPyl.
	/// </summary>
	public void InitPyl()
	{
		InitMovieClipBase(0);
		gameObject.SetActive(false);


		foreach(Transform child in _animation.transform)
		{
			child.GetComponent<HDSpriteHolder>().SetSprite();
		}
	}

	public void StartPyl(Vector2 _position)
	{
		gameObject.transform.position = _position;
		gameObject.SetActive(true);

		// DestroyPyl runs when the animation ends, so each instance plays only once.
		_animation.PlayAnimation("singleAnimation", DestroyPyl);
	}

	void DestroyPyl()
	{
		Destroy(gameObject);
	}
}
