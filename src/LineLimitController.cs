/*
 * Fades a line-limit sprite between an idle alpha of 0.5 and full opacity, or out to 0, using
 * coroutines that step the alpha every 0.02 seconds. Each request stops the running fade first.
 */
using System.Collections;
using UnityEngine;

public class LineLimitController : MonoBehaviour {
	private SpriteRenderer lineLimitSpriteRenderer;
	private bool moreAlphing = false;
	private bool lessAlphing = false;
	
	private void Start() {
		lineLimitSpriteRenderer = GetComponent<SpriteRenderer>();
		Color color = lineLimitSpriteRenderer.color;
		color.a = 0.5f;
		lineLimitSpriteRenderer.color = color;
	}
	
	/// <summary>
	/// The moreAlphing flag ignores repeated idle requests, so a running fade is not restarted on
	/// every call; MakeTouched works the same way with lessAlphing.
	/// </summary>
	public void MakeIdle() {
		if (moreAlphing)
			return;
		else {
			moreAlphing = true;
			lessAlphing = false;
			StopAllCoroutines();
			StartCoroutine("MoreAlpha");
		}
	}
	
	public void MakeTouched() {
		if (lessAlphing)
			return;
		else {
			lessAlphing = true;
			moreAlphing = false;
			StopAllCoroutines();
			StartCoroutine("LessAlpha");
		}
	}

	public void Disappear() {
		StopAllCoroutines();
		StartCoroutine(LineLimitDisappear());
	}
	
	private IEnumerator MoreAlpha() {
		while (lineLimitSpriteRenderer.color.a > 0.5f) {
			Color col = lineLimitSpriteRenderer.color;
			col.a -= 0.05f;
			lineLimitSpriteRenderer.color = col;
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	private IEnumerator LessAlpha() {
		while (lineLimitSpriteRenderer.color.a < 1f) {
			Color col = lineLimitSpriteRenderer.color;
			// Steps of 0.2 from 0.5 pass 1 after three steps, ending at about 1.1.
			col.a += 0.2f;
			lineLimitSpriteRenderer.color = col;
			yield return new WaitForSeconds(0.02f);
		}
	}

	private IEnumerator LineLimitDisappear() {
		while (lineLimitSpriteRenderer.color.a > 0f) {
			Color col = lineLimitSpriteRenderer.color;
			col.a -= 0.03f;
			lineLimitSpriteRenderer.color = col;
			yield return new WaitForSeconds(0.02f);
		}
	}
}
