/*
 * Initializes a sprite-based actor once, either from Start or from an earlier direct call. It
 * takes the SpriteRenderer from the main child and the collider and rigidbody from this object.
 */
using UnityEngine;

public class StaticMovieClip : BaseActor 
{
	public bool isInvisible = false;
	protected Transform _childOfSprite;
	protected SpriteRenderer spriteRenderer { get; set; }
	protected Collider2D _collider;
	protected Rigidbody2D _rigidBody;
	public static int orderStatic = 0;
	private bool _isInited;
    public bool useAutomaticOrder = true;


	void Start () {
		if (!_isInited) {
			InitStaticMovieClip();
		}
	}

	public void InitStaticMovieClip(bool __withShiftOut = true) {
		_isInited = true;

		MovieClipProp mcProp = this.GetComponent<MovieClipProp>();

		this.InitMainChildAndBaseNotify();

		spriteRenderer = __mainChild.GetComponent<SpriteRenderer>();
        if (useAutomaticOrder)
        {
            spriteRenderer.sortingLayerName = mcProp.sortingLayerMovieClip.ToString();            
            // orderStatic is shared by all instances and grows by one per auto-ordered clip, so
            // the third such clip, with its own order 5, gets 7.
            spriteRenderer.sortingOrder = orderStatic + spriteRenderer.sortingOrder;
            orderStatic++;
        }
		if (isInvisible) {spriteRenderer.enabled = false;}

		_collider 		= this.GetComponent<Collider2D>();
		_rigidBody		= this.GetComponent<Rigidbody2D>();

	}	

}
