using UnityEngine;

public class HDUIPosition : MonoBehaviour
{
	public RectTransform uiElement;
	public float x;
	public float y;

	private bool satted = false;

	// Use this for initialization
	void Start ()
	{
		SetUIElement();
	}
	
	public void SetUIElement ()
	{
		if (!satted && GameManager.highDevice)
		{
			satted = true;
			Vector2 pos = uiElement.anchoredPosition;

			pos.x = x != 0 ? x : pos.x;
			pos.y = y != 0 ? y : pos.y;

			uiElement.anchoredPosition = pos;
		}
	}
}
