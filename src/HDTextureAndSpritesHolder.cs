/*
 * Holds inspector-set atlas paths and sprites and has no behavior of its own.
 */
using UnityEngine;

public class HDTextureAndSpritesHolder : MonoBehaviour
{
	public string[] atlasesPaths;
	public Sprite[] sprites;
}
