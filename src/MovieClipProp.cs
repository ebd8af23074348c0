/*
 * Exposes one SortingLayersMovieClip field, set in the Inspector, and has no behaviour of its own.
 */
using UnityEngine;

public class MovieClipProp : MonoBehaviour {

	public SortingLayersMovieClip sortingLayerMovieClip;

}
