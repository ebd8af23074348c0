/*
 * On high devices, moves a RectTransform's anchored position once to the set x and y, guarded by
 * positionSet.
 */
using UnityEngine;

public class HDUIPosition : MonoBehaviour
{
	public RectTransform uiElement;
	public float x;
	public float y;

	private bool positionSet = false;

	// Use this for initialization
	void Start ()
	{
		SetUIElement();
	}
	
	public void SetUIElement ()
	{
		if (!positionSet && GameManager.highDevice)
		{
			positionSet = true;
			Vector2 pos = uiElement.anchoredPosition;

			// A zero coordinate keeps the current one; with x 0 and y 120, only y changes.
			pos.x = x != 0 ? x : pos.x;
			pos.y = y != 0 ? y : pos.y;

			uiElement.anchoredPosition = pos;
		}
	}
}
