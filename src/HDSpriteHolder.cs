/*
 * Swaps a SpriteRenderer's sprite, or else an Image's, for one looked up by name in
 * AnimationsStorage. The renderer wins when both are set. The inspector name is applied once, on
 * high devices only, with hdSpriteSat guarding repeats.
 */
using UnityEngine;
using UnityEngine.UI;

public class HDSpriteHolder : MonoBehaviour
{
	public string spriteName;
	public SpriteRenderer sr;
	public Image img;

	public bool hdSpriteSat = false;

	void Start ()
	{
		SetSprite();
	}

	public void SetSprite()
	{
		if (!hdSpriteSat)
		{
			hdSpriteSat = true;
			SetSpriteByName();
		}
	}

	public void SetSpriteByName()
	{
		if (!GameManager.highDevice)
			return;

		ActualSetSprite();
	}

	public void ActualSetSprite()
	{
		if (sr)
		{
			sr.sprite = AnimationsStorage.GetSpriteFromDict(spriteName);
		}
		else if (img)
		{
			img.sprite = AnimationsStorage.GetSpriteFromDict(spriteName);
		}
	}

	/// <summary>
	/// Unlike SetSpriteByName(), this applies the given name whatever the device.
	/// </summary>
	public void SetSpriteByName(string _spriteName) 
	{
		if (sr)
		{
			sr.sprite = AnimationsStorage.GetSpriteFromDict(_spriteName);
		}
		else if (img)
		{
			img.sprite = AnimationsStorage.GetSpriteFromDict(_spriteName);
		}
	}
}
