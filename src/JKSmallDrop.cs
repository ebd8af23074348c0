/*
 * Animates a UI drop settling into place. It starts raised relative to dropupPosition and, after
 * 0.3 s, slides down 2.1 units per frame until it reaches its original height, then snaps exactly
 * there. The drop whose num is 1 then starts the level.
 */
using UnityEngine;
using System.Collections;

public class JKSmallDrop : MonoBehaviour
{
	public int num;
	public RectTransform rectTransform;
	private Vector2 oldPosition;

	private void Start()
	{
		this.oldPosition = this.rectTransform.anchoredPosition;
		Vector2 anchoredPosition = this.rectTransform.anchoredPosition;
		// Lower-numbered drops start higher: with 3 drops, num 0 sits 30 above dropupPosition and
		// num 2 sits level with it.
		anchoredPosition.y = LevelControllerCO2.Instance.levelUIController.dropupPosition.anchoredPosition.y + (LevelControllerCO2.Instance.smallDrops.Length - this.num - 1) * 15;
		this.rectTransform.anchoredPosition = anchoredPosition;
		base.Invoke("StartShiftDown", 0.3f);
	}

	private void StartShiftDown()
	{
		base.StartCoroutine("ShiftDown");
	}

	private IEnumerator ShiftDown()
	{
		while (this.rectTransform.anchoredPosition.y > this.oldPosition.y)
		{
			this.rectTransform.anchoredPosition = new Vector2(this.rectTransform.anchoredPosition.x, this.rectTransform.anchoredPosition.y - 2.1f);
			yield return new WaitForEndOfFrame();
		}
		this.rectTransform.anchoredPosition = this.oldPosition;
		if (this.num == 1)
		{
			base.Invoke("StartLevel", 0.09f);
		}
		yield break;
	}

	private void StartLevel()
	{
		LevelControllerCO2.Instance.StartLevel();
	}
}
