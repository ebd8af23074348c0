/*
 * Runs a debris sprite. Init caches its components and sets a sorting layer and random fade
 * timing, ActivePhysics turns on the collider, dynamic body and sprite, and StartDisappear fades
 * the alpha after a 3–7 s delay, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class JKPiece : MonoBehaviour
{
	public float disappearSpeed;
	public float delayBeforeDisappear ;
	public SpriteRenderer sr;
	public Rigidbody2D rb;
	public Collider2D colliderPiece;
	
	
	/// <summary>
	/// Must run before ActivePhysics or the fade, since both use the components cached here.
	/// </summary>
	public void Init(int layerPiece, int order)
	{
		sr = GetComponent<SpriteRenderer>();
		rb = GetComponent<Rigidbody2D>();
		colliderPiece = GetComponent<Collider2D>();
		sr.sortingLayerName = "z_"+layerPiece;
		sr.sortingOrder = order;
		disappearSpeed = Random.Range(0.05f,0.2f);
		delayBeforeDisappear = Random.Range(3f,7f);
		GetComponent<HDSpriteHolder>().SetSpriteByName();
	}
	
	public void ActivePhysics()
	{
		colliderPiece.enabled = true;
		rb.bodyType = RigidbodyType2D.Dynamic;
		sr.enabled = true;
	}
	
	public void StartDisappear()
	{
		Invoke("DisappearAfterDelay",delayBeforeDisappear);
	}
	
	void DisappearAfterDelay()
	{
		StartCoroutine(DisappearSprite());
	}
	
	IEnumerator DisappearSprite()
	{
		// For example, at speed 0.1 from full alpha the fade takes about 10 steps of 0.05 s,
		// roughly half a second.
		while (sr.color.a > 0)
		{
			Color col = sr.color;
			col.a-=disappearSpeed;
			sr.color = col;
			yield return  new WaitForSeconds(0.05f);
		}
		Destroy(gameObject);
	}
}
