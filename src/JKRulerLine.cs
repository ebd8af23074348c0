/*
 * After Init, it swaps the renderer's sprite every 0.05 s in a loop (0, 1, …, last, 0). On high
 * devices it first replaces each sprite with the AnimationsStorage sprite of the same name. Pause
 * only hides the renderer; the frames keep advancing.
 */
using UnityEngine;

public class JKRulerLine : MonoBehaviour
{
	public SpriteRenderer sr;
	public Sprite[] sprites;
	private int spriteIndex;

	public void Init()
	{
		if (GameManager.highDevice)
		{
			for (int i = 0; i < this.sprites.Length; i++)
			{
				this.sprites[i] = AnimationsStorage.GetSpriteFromDict(this.sprites[i].name);
			}
		}
		base.InvokeRepeating("Change", 0.05f, 0.05f);
	}

	public void Pause(bool pause)
	{
		this.sr.enabled = !pause;
	}

	private void Change()
	{
		this.sr.sprite = this.sprites[this.spriteIndex];
		this.spriteIndex++;
		if (this.spriteIndex == this.sprites.Length)
		{
			this.spriteIndex = 0;
		}
	}
}
