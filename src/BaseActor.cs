/*
 * Base component for game actors, which finds a main child, builds sample points for explosion
 * checks and reacts to pause and resume broadcasts. InitMainChildAndBaseNotify must run first:
 * until it does, GetMainChild and GetPointsForExplosion return null. It picks the main child by
 * name, fills the point list from the attached 2D collider, and registers the virtual pause and
 * resume handlers with NotificationCenter. OnDestroy unregisters those same handlers. Subclasses
 * override the handlers and DestroyMovieClipActor to add behavior.
 */
using UnityEngine;
using System.Collections;

public class BaseActor : MonoBehaviour {

	public bool canCountLives = false;
	public bool hardCheckWithExplosion = false;
	public bool isHeavy = false;
	public short numDrop;
	public int lives = 100;
	private bool _canDecreaseLives = true;
	public float widthMovieClip;
	public float heightMovieClip;
	public float widthPhysics;
	public float heightPhysics;

	public JKShape shape;
	public bool isPaused = false;

	protected bool _isDying;
	protected Transform __mainChild;
	private ArrayList _pointsForExplosion;
	protected AudioSource audioSource1;

	public void InitMainChildAndBaseNotify() {
		for(int _counter = 0; _counter < this.transform.childCount; _counter++) {
			Transform _child = this.transform.GetChild(_counter);
			// Takes the first child whose name is a substring of this object's name, so
			// "Drop(Clone)" matches a child named "Drop"; if no child matches, __mainChild stays
			// null.
			if(gameObject.name.Contains(_child.name)) {
				this.__mainChild = _child;
				break;
			}
		}

		
		InitExplosionsPoints();

		NotificationCenter.getI.addCallback(Constants.ANIMATION_PAUSE_NOTIFY, PauseActorHandler);
		NotificationCenter.getI.addCallback(Constants.ANIMATION_RESUME_NOTIFY, ResumeActorHandler);
	}

	protected void InitExplosionsPoints()
	{
		_pointsForExplosion = new ArrayList();
		// Without hardCheckWithExplosion the list holds only the center point added at the end.
		if(hardCheckWithExplosion)
		{
			Collider2D _collider = GetComponent<Collider2D>();

			if(_collider)
			{
				if(_collider as BoxCollider2D)
				{
					BoxCollider2D _box = _collider as BoxCollider2D;
					// Adds the four corners at plus or minus half the box size; a 2 by 1 box gives
					// (±1, ±0.5, 0).
					_pointsForExplosion.Add(new Vector3(-1 * _box.size.x / 2, -1 * _box.size.y / 2, 0));
					_pointsForExplosion.Add(new Vector3(1 * _box.size.x / 2, -1 * _box.size.y / 2, 0));
					_pointsForExplosion.Add(new Vector3(-1 * _box.size.x / 2, 1 * _box.size.y / 2, 0));
					_pointsForExplosion.Add(new Vector3(1 * _box.size.x / 2, 1 * _box.size.y / 2, 0));
				}
				else if(_collider as CircleCollider2D)
				{
					CircleCollider2D _circle = _collider as CircleCollider2D;
					// Adds the four ends of the horizontal and vertical radii, e.g. radius 0.5
					// gives (±0.5, 0) and (0, ±0.5).
					_pointsForExplosion.Add(new Vector3(_circle.radius, 0, 0));
					_pointsForExplosion.Add(new Vector3(-1 * _circle.radius, 0, 0));
					_pointsForExplosion.Add(new Vector3(0, _circle.radius, 0));
					_pointsForExplosion.Add(new Vector3(0, -1 * _circle.radius, 0));
				}
				else
				{
					_pointsForExplosion.Add(Vector3.zero);
				}
			}
		}
		
		_pointsForExplosion.Add(Vector3.zero);
	}

	public virtual void PauseActorHandler(object sender) {}
	public virtual void ResumeActorHandler(object sender) {}

	public Transform GetMainChild() {
		return __mainChild;
	}

	public ArrayList GetPointsForExplosion() {
		return _pointsForExplosion;
	}

	/// <summary>
	/// Destroys the object at once, skipping the DestroyMovieClipActor hook that DestroyMovieClip
	/// runs before its deferred Destroy.
	/// </summary>
	public virtual void LowerDeadlyY() {
		DestroyImmediate(gameObject);
	}

	public virtual void DestroyMovieClipActor() {}

	public void DestroyMovieClip() {
		DestroyMovieClipActor();
		Destroy(gameObject);
	}

	/// <summary>
	/// Overrides should call the base method so these callbacks are removed.
	/// </summary>
	protected virtual void OnDestroy() {
		NotificationCenter.getI.removeCallback(Constants.ANIMATION_PAUSE_NOTIFY, PauseActorHandler);
		NotificationCenter.getI.removeCallback(Constants.ANIMATION_RESUME_NOTIFY, ResumeActorHandler);
	}
}
