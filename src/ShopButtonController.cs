/*
 * Drives one shop button through three visual states: waiting, with the button disabled, the image
 * half-transparent and a spinner turned every frame; active, showing a price; and sold out. Both
 * the active and sold-out states stop the spinner coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShopButtonController : MonoBehaviour {
	
	public GameObject waiter;
	public Text price;
	public Image imageButton;
	public Button button;
	public Text soldOut;

	public void MakeButtonWaiting() {
		button.enabled = false;
		waiter.SetActive(true);
		price.enabled = false;
		soldOut.enabled = false;
		imageButton.color = new Color(1f, 1f, 1f, 0.5f);
		StartCoroutine("SpinWaiter");
	}

	IEnumerator SpinWaiter() {
		while (true) {
			waiter.transform.Rotate(new Vector3(0, 0, -Constants.LOADING_INDICATOR_SPEED));
			yield return null;
		}
	}

	public void MakeButtonActive(string price) {
		// An empty price leaves everything unchanged, so a waiting button keeps spinning until a
		// non-empty price arrives.
		if (price.Length == 0) { return; }
		this.price.text = price;
		this.price.enabled = true;
		StopAllCoroutines();
		waiter.SetActive(false);
		soldOut.enabled = false;
		button.enabled = true;
		imageButton.color = Color.white;
	}

	public void MakeButtonSoldOut() {
		button.enabled = false;
		price.enabled = false;
		waiter.SetActive(false);
		StopAllCoroutines();
		soldOut.enabled = true;
		imageButton.color = Color.white;
	}
}
