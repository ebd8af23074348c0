/*
 * Sets up a movie-clip actor. InitMovieClipBase runs the BaseActor setup, gets the
 * AnimationMovieClipController on __mainChild and initialises it with the given order, then stores
 * the Collider2D and Rigidbody2D. Start calls it with order 0 when the _isBaseInited check allows.
 */
using UnityEngine;

public class MovieClipBase : BaseActor {

	public AnimationMovieClipController _animation;
	protected Collider2D _collider;
	protected Rigidbody2D _rigidBody;
	public float delayBetweenFrames;
	private bool _isBaseInited = false;
	
	protected void Start()
	{
		if (!this._isBaseInited)
			this.InitMovieClipBase(0);
	}
	
	public void InitMovieClipBase(int pOrder = 0)
	{
		if (this._isBaseInited)
			return;
		this._isBaseInited = true;
		
		this.InitMainChildAndBaseNotify();
		
		this._animation = this.__mainChild.GetComponent<AnimationMovieClipController>();
		this._animation.Init(pOrder);
		
		// GetComponent returns null when these components are absent, so either field may stay
		// null.
		this._collider = this.GetComponent<Collider2D>();
		this._rigidBody = this.GetComponent<Rigidbody2D>();
	}
	
	public AnimationMovieClipController GetAnimationOfMovieClip()
	{
		return this._animation;
	}
}
