/*
 * Runs the level's orange character. On start it dresses the orange with the items chosen for the
 * level, gives the cap, subject and tail children idle colliders, and begins idle animations. Two
 * repeating timers then run: one straightens the sprite once the body sleeps, the other checks for
 * falling below DEAD_Y or overlapping a laser. Notification callbacks switch orangeState among
 * scare, cry, joy and helmet; each stops the current final animation and chains follow-up clips
 * that lead back to idle, except the helmet clip, whose callback keeps the HELMET state. Death in
 * part 2 detaches items as physics pieces and floats an angel upward until LevelLose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JKOrange : JKAnimation
{
	/// <summary>
	/// Static, so shared by every orange; InitOrange resets all three, so the whew, scare and laugh
	/// sounds play at most once after each init.
	/// </summary>
	public static bool isPlayedWhew = false;
	public static bool isWasScareSound = false;
	public static bool wasPlayedJoySound = false;
	
	/// <summary>
	/// Gates most handlers: DEAD, DROPORANGE and HELMET block most reactions, and each emotion
	/// handler ignores a repeat of its own state.
	/// </summary>
	public OrangeState orangeState;
	/// <summary>
	/// Passed to WearAnimation for child slots "1000", "2000", "3000" and "4000" in the order cap,
	/// body, glasses, subject.
	/// </summary>
	public string capFromLevel;
	public string glassesFromLevel;
	public string bodyFromLevel;
	public string subjectFromLevel;
	/// <summary>
	/// Each becomes a sorting layer name "z_" plus the number: zParts for the guts sprites, zAngel
	/// for the rising angel.
	/// </summary>
	public int  zAngel;
	public int  zParts;
	public GameObject gutsPrefab;
	 protected GameObject itemCap;
	 protected GameObject itemBody;
	 protected GameObject itemGlasses;
	 protected GameObject itemSubject;
	
	/// <summary>
	/// Filled by PhysicTailParts; on death these drop only when the cap is inactive.
	/// </summary>
	protected ArrayList tailParts = new ArrayList();
	/// <summary>
	/// When false, Awake instantiates gutsPrefab once and then sets this to true.
	/// </summary>
	public bool gutsCreated = true;
	public bool getsLaserBeam ;
	float angelSpeed;
	/// <summary>
	/// World radius for the laser overlap test, collider radius times x scale; for example, 0.5 × 2
	/// gives 1.
	/// </summary>
	float radiusCollider;
	private bool dyingFromLaser = false;
	/// <summary>
	/// Cooldown for the hit reaction: false for the first 2 s and for 3 s after each hit.
	/// </summary>
	private bool canOy;
	/// <summary>
	/// Velocity captured at death in part 2, so detached items keep moving the way the body did.
	/// </summary>
	Vector2 beforeDeadVelocity = Vector2.zero; 
	private bool orangeHasHat;
	/// <summary>
	/// True while the "orangeRotation" tween straightens the sprite; UpdateOrangeZeroRotation
	/// clears it once the body wakes.
	/// </summary>
	private bool rotatingToZero = false;
	
	void Awake()
	{
		InitGuts();
	}
	
	void Start()
	{
		StartOrange();
	}
	
	public void StartOrange()
	{
		// InitOrange runs InitJKAnimation and registers callbacks before WearOrange reads the
		// children and picks the idle groups.
		InitOrange();
		WearOrange(LevelControllerCO2.Instance.polygonObjects);
		StartIdleAnimations();
	}
	
	public void InitGuts()
	{
		if (!gutsCreated)
		{
			GameObject gameObjectOrange = Instantiate(gutsPrefab);
			gameObjectOrange.name = "orange";
			gameObjectOrange.transform.parent = gameObject.transform;
			gameObjectOrange.transform.localScale = new Vector3(1f,1f,1f);
			gameObjectOrange.transform.localPosition = Vector3.zero;
			gutsCreated = true;
			// Every direct child of the guts needs a SpriteRenderer; each gets the same layer, for
			// example zParts 3 gives "z_3".
			int childrenCount = gameObjectOrange.transform.childCount;
			string layerName = "z_"+zParts;
			for (int i=0;i< childrenCount;i++)
			{
				gameObjectOrange.transform.GetChild(i).GetComponent<SpriteRenderer>().sortingLayerName = layerName;
			}
		}
	}
	
	protected void InitOrange()
	{
		InitJKAnimation();
		angelSpeed = Random.Range(0.06f,0.07f);
		orangeState = OrangeState.IDLE;
		// CheckOrangeRoutines runs every 1 s and CheckDeadYAndLaser every 0.1 s, both after a 1 s
		// delay; ActualDeadOrange cancels both.
		InvokeRepeating("CheckOrangeRoutines",1f,1f);
		InvokeRepeating("CheckDeadYAndLaser",1f,0.1f);
		Invoke("CanOy",2f);
		
		// The cast requires the collider to be a CircleCollider2D.
		radiusCollider = ((CircleCollider2D)_collider).radius*transform.localScale.x;
		// OnDestroy removes each of these callbacks with the same handler.
		NotificationCenter.getI.addCallback("SCARE_ANIMATION_NOTIFY",ScareAnimationHandler);
		NotificationCenter.getI.addCallback("STOP_SCARE_ANIMATION_NOTIFY",StopScareAnimationHandler);
		NotificationCenter.getI.addCallback("CRY_ANIMATION_NOTIFY",CryAnimationHandler);
		NotificationCenter.getI.addCallback("JOY_ANIMATION_NOTIFY",JoyAnimationHandler);	
		NotificationCenter.getI.addCallback(Constants.USE_HELMET_NOTIFY,UseHelmetHandler);	
		
		isPlayedWhew = false;
		isWasScareSound = false;
		wasPlayedJoySound = false;
	}
	
	protected void CheckOrangeRoutines()
	{
		if (orangeState ==  OrangeState.DEAD)
		{
			return;
		}
		// Straightens only a sleeping body with no tween running. The target local z is 360 minus
		// the root's z; for example, a root at 30° gives a local 330°, which cancels the tilt over
		// 1.5 s.
		if (!rotatingToZero && _rigidBody.IsSleeping())
		{
			if (GetMainChild().eulerAngles.z>0.2f)
			{
				iTween.StopByName(GetMainChild().gameObject,"orangeRotation");
				iTween.RotateTo(GetMainChild().gameObject, iTween.Hash("name","orangeRotation","z",360-transform.eulerAngles.z,"islocal",true,"time",1.5f, "onupdatetarget", gameObject, "onupdate", "UpdateOrangeZeroRotation"));
				rotatingToZero= true;
			}
		}
	}
	
	private void UseHelmetHandler (object sender)
	{
		orangeState = OrangeState.HELMET;
		// A static body holds the orange in place while the helmet animation plays.
		_rigidBody.bodyType = RigidbodyType2D.Static;
		StopFinalAnimation(false,HelmetAnimationAfterStop);
	}
	
	private void HelmetAnimationAfterStop()
	{
		string animationName = "toHelmet";
		// In part 2 the cap variant is used when the cap child is active, and the "_subject" group
		// is used when the subject child is active.
		if (MainFile.Instance.part == 2)
		{
			animationName = itemCap.activeSelf?"toHelmetCap":"toHelmet";
		}
		
		if (MainFile.Instance.part == 2)
		{
			StartNonIdleAnimation(itemSubject.activeSelf?"unic_subject":"unic",animationName, StartIdleAnimations);	
		}
		else
		{
			StartNonIdleAnimation("unic",animationName, StartIdleAnimations);	
		}
	}
	
	void OnCollisionEnter2D(Collision2D pCollision)
	{
		// Oranges that are dead, dying, dropping or wearing the helmet ignore every collision,
		// including "kaka".
		if (orangeState ==  OrangeState.DEAD || dyingFromLaser || orangeState == OrangeState.DROPORANGE || orangeState == OrangeState.HELMET )
		{
			return;
		}
		if (canOy)
		{
			// Reacts only from IDLE, never to "kaka" or "bomb", and only above 4 units/s; for
			// example, a relative speed of 5 plays "hit" and "orange_oy", then canOy stays false
			// for 3 s.
			if (orangeState == OrangeState.IDLE && pCollision.collider.tag!="kaka" && pCollision.collider.tag !="bomb")
			{
				if (pCollision.relativeVelocity.magnitude > 4f)
				{
					{
						if (orangeState!= OrangeState.CRY ) 
						{
							if (MainFile.Instance.part == 2)
							{
								StartNonIdleAnimation(itemSubject.activeSelf?"unic_subject":"unic","hit", StartIdleAnimations);
							}
							else
							{
								StartNonIdleAnimation("unic","hit", StartIdleAnimations);
							}
						}
					}
					canOy = false;
					SoundManager.Instance.PlaySound("orange_oy");
					Invoke("CanOy",3f);					
				}				
			}
		}
		// Any "kaka" contact kills, whatever the state of canOy.
		if (pCollision.collider.tag == "kaka")
		{
			DeadOrange(false);
		}
	}
	
	void CanOy()
	{
		canOy = true;
	}
	
	void UpdateOrangeZeroRotation()
	{
		// Cancels straightening once the body moves and clears the flag, so CheckOrangeRoutines
		// can start a new tween after the next sleep.
		if (!_rigidBody.IsSleeping())
		{
			iTween.StopByName(GetMainChild().gameObject,"orangeRotation");
			rotatingToZero = false;
		}
	}
	
	/// <summary>
	/// Left empty; falling is handled in CheckDeadYAndLaser against Constants.DEAD_Y.
	/// </summary>
	public override void LowerDeadlyY()
	{
		
	}
	
	public void CheckDeadYAndLaser()
	{
		// Skips everything once the orange or the level has reached an end state.
		if (orangeState == OrangeState.DEAD || dyingFromLaser  || orangeState == OrangeState.HELMET || LevelControllerCO2.Instance.levelWinning || 
			LevelControllerCO2.Instance.levelWon || LevelControllerCO2.Instance.orangeIsDead ||LevelControllerCO2.Instance.levelLost)
			return;
		
		// Part 2 starts the angel flight at once, which calls LevelLose when it reaches y 6. Part
		// 1 schedules LevelLose after 3 s only if the controller has not yet recorded a dead
		// orange.
		if (transform.position.y<Constants.DEAD_Y)
		{
			SoundManager.Instance.PlaySound("orange_mama");
			if (MainFile.Instance.part == 2)
			{
				DeadOrangeAngel();
			}
			else if (!LevelControllerCO2.Instance.orangeIsDead)
			if (MainFile.Instance.part == 1)
			{
				Invoke("LevelLose",3f);	
			}
			
			ActualDeadOrange();
			LevelControllerCO2.Instance.OrangeIsDead();
		}
		
		// Only a dropping orange samples overlaps. getsLaserBeam resets each tick and becomes true
		// if any other non-trigger collider is tagged "laserBeam".
		if (orangeState == OrangeState.DROPORANGE)
		{
			Collider2D[] colliders  = Physics2D.OverlapCircleAll(transform.position,radiusCollider);
			getsLaserBeam = false;
			foreach (Collider2D pCollider in colliders)
			{
				if (pCollider != _collider  && !pCollider.isTrigger )
				{
					if (pCollider.tag == "laserBeam")
					{
						getsLaserBeam = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// In part 2 the body becomes a kinematic, rotation-frozen trigger on the "piece" layer with
	/// zero velocity, and the old velocity is kept for DropItems. The main child is counter-rotated
	/// to 360 minus the root z.
	/// </summary>
	void ActualDeadOrange()
	{
		
		// Set on every death path, so later death calls and collisions return early.
		dyingFromLaser = true;
		orangeState = OrangeState.DEAD;
		if (MainFile.Instance.part == 2)
		{
			gameObject.layer = LayerMask.NameToLayer("piece");
			
			_collider.isTrigger = true;
			_rigidBody.bodyType = RigidbodyType2D.Kinematic;
			Vector3 angle= GetMainChild().localEulerAngles;
			angle.z = 360-transform.eulerAngles.z;
			GetMainChild().localEulerAngles = angle;
			_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
			beforeDeadVelocity = _rigidBody.velocity;
			_rigidBody.velocity = Vector2.zero;	
		}
		// Cancelled in every part, so no dead orange runs the fall or straightening checks.
		CancelInvoke("CheckDeadYAndLaser");	
		CancelInvoke("CheckOrangeRoutines");
	}
	
	/// <summary>
	/// fast matters only in part 2: true explodes at once with the fast sound, while false plays
	/// "death" first and explodes in its callback.
	/// </summary>
	public void DeadOrange(bool fast)
	{
		if (orangeState == OrangeState.DEAD || dyingFromLaser  || orangeState == OrangeState.DROPORANGE || orangeState == OrangeState.HELMET || LevelControllerCO2.Instance.levelWinning || 
			LevelControllerCO2.Instance.levelWon || LevelControllerCO2.Instance.levelLost)
			return;
		
		orangeState = OrangeState.DEAD;
		// Only part 1 schedules LevelLose here; part 2 reaches it through FlyAngel.
		if (!LevelControllerCO2.Instance.orangeIsDead)
		if (MainFile.Instance.part == 1)
		{
			Invoke("LevelLose",3f);	
		}
		
		if (MainFile.Instance.part == 2)
		{
			if (fast)
			{
				DeadOrangeExplode();
				SoundManager.Instance.PlaySound("orange_fast_dead");				
			}
			else
			{
				StartNonIdleAnimation(itemSubject.activeSelf?"unic_subject":"unic","death", DeadOrangeExplode);
				SoundManager.Instance.PlaySound("orange_dead");				
			}
		}
		else
		{
			StartNonIdleAnimation("unic","death", DeadOrangeExplode);
			SoundManager.Instance.PlaySound("orange_dead");	
		}
		LevelControllerCO2.Instance.OrangeIsDead();
	}

	/// <summary>
	/// Has the same guards as DeadOrange but always takes the instant path: it stops the current
	/// final animation and explodes without a death clip.
	/// </summary>
	public void DeadOrangeFromlaser()
	{
		if (orangeState == OrangeState.DEAD || dyingFromLaser  || orangeState == OrangeState.DROPORANGE || orangeState == OrangeState.HELMET || LevelControllerCO2.Instance.levelWinning || 
			LevelControllerCO2.Instance.levelWon || LevelControllerCO2.Instance.levelLost)
			return;
		orangeState = OrangeState.DEAD;
		if (!LevelControllerCO2.Instance.orangeIsDead)
		if (MainFile.Instance.part == 1)
		{
			Invoke("LevelLose",3f);	
		}
		StopFinalAnimation(true);
		DeadOrangeExplode();
		SoundManager.Instance.PlaySound("orange_fast_dead");
		LevelControllerCO2.Instance.OrangeIsDead();
	}
	
	 /// <summary>
	 /// Runs either directly or after the death clip. In part 2 it drops items and plays "vzryv"
	 /// followed by the angel; in part 1 it only freezes the orange.
	 /// </summary>
	 protected void DeadOrangeExplode()
	{
		ActualDeadOrange();		
		if (MainFile.Instance.part == 2)
		{
			// Runs after ActualDeadOrange, so beforeDeadVelocity already holds the captured
			// velocity.
			DropItems();
			StartNonIdleAnimation("unic","vzryv", DeadOrangeAngel);
		}
	}
	void DeadOrangeAngel()
	{
		// Moves the parts onto the zAngel layer, for example "z_8", before the angel clip.
		string layerName = "z_"+zAngel;
		ReZorderParts(layerName);
		StartNonIdleAnimation("unic","angel",null,true);
		
		// start animation
		StartCoroutine(FlyAngel());
	}
	
	IEnumerator FlyAngel()
	{
		// Raises the orange by angelSpeed every 0.03 s until y is 6; from y −2 at 0.065 per step
		// this takes 124 steps, at least about 3.7 s, and then LevelLose runs.
		while (transform.position.y<6f)
		{
			Vector3 pos = transform.position;
			pos.y+=angelSpeed;
			transform.position = pos;
			yield return  new WaitForSeconds(0.03f);
		}
		LevelLose();
	}
	
	void LevelLose()
	{
		LevelControllerCO2.Instance.LevelLose();
	}
	
	
	public void PhysicTailParts(GameObject[] polygonObjects)
	{
		int length = gameObject.transform.GetChild(0).childCount;
		// make tails physics
		for (int i=0;i<length;i++)
		{
			Transform pChild = gameObject.transform.GetChild(0).GetChild(i);
			double partNumber = System.Convert.ToDouble(pChild.name);			
			double partTag = partNumber/1000;
			if ( partNumber< 2000 && partTag > 1 && partTag < 2)
			{
				PhysicItem(pChild.gameObject,polygonObjects);
				tailParts.Add(pChild.gameObject);
			}
		}
	}
	
	 /// <summary>
	 /// Cap and subject drop when active, and tail parts only when the cap is hidden. Both itemCap
	 /// and itemSubject must exist, since they are dereferenced.
	 /// </summary>
	 protected void DropItems()
	{
		DropItem(itemCap);
	    DropItem(itemSubject);
		if (!itemCap.activeSelf)
		{
			foreach (GameObject pTail in tailParts)
			{
				DropItem(pTail);
			}
		}
	}

	
	 protected void DropItem(GameObject pItem)
	{
		// Inactive items stay attached. Reparenting frees the item; it then gets back the collider
		// that PhysicItem disabled, a dynamic body with the pre-death velocity, and the orange's
		// rotation and scale.
		if (!pItem.activeSelf)
			return;
		pItem.transform.parent = transform.parent;	
		pItem.GetComponent<PolygonCollider2D>().enabled = true;
		pItem.GetComponent<SpriteRenderer>().enabled = true;
		Rigidbody2D	pBody = pItem.GetComponent<Rigidbody2D>();		
		pBody.bodyType =  RigidbodyType2D.Dynamic;
		pBody.velocity = beforeDeadVelocity;
		pItem.transform.rotation = transform.rotation;
		pItem.gameObject.layer = LayerMask.NameToLayer("piece");
		pItem.transform.localScale = transform.localScale;
		_animation.ExtrudeChildFromAnimation(pItem.name);
	}
	
	public override void ChooseAndPlayIdleAnimation()
	{
		// Plays idle animations only while alive and at rest; otherwise the 1 s timer from
		// StartIdleAnimations skips that tick.
		if (orangeState==OrangeState.DEAD || !_rigidBody.IsSleeping())
			return;
		base.ChooseAndPlayIdleAnimation();		
	}

	protected void PhysicItem(GameObject pItem, GameObject[] polygonObjects, bool makeNonPhysic = true)
	{
		// Null items and items without a sprite get no physics at all.
		if (pItem == null || pItem.GetComponent<SpriteRenderer>().sprite == null)
			return;
		// A template collider matched by sprite name supplies the path when one exists. By default
		// the collider is disabled and the body kinematic, so the item moves with the orange until
		// DropItem activates it.
		PolygonCollider2D prefPolygonCollider = JKUtils.GetPolygonColliderForSprite(polygonObjects,pItem.GetComponent<SpriteRenderer>().sprite.name);
		
		PolygonCollider2D polygonCollider = pItem.GetComponent<PolygonCollider2D>();
		if (polygonCollider == null)
		{
			polygonCollider = pItem.AddComponent<PolygonCollider2D>();
		}
		if (prefPolygonCollider != null)
		{
			polygonCollider.SetPath(0,prefPolygonCollider.points);
		}
		
		Rigidbody2D	pBody = pItem.GetComponent<Rigidbody2D>();
		if (pBody == null)
		{
			pBody = pItem.AddComponent<Rigidbody2D>();
		}
		if (makeNonPhysic)
		{
			polygonCollider.enabled = false;
			pBody.bodyType =  RigidbodyType2D.Kinematic;
		}		
	}
	
	#region Orange Emotions
	
	void CryAnimationHandler (object sender)
	{
		if (orangeState ==  OrangeState.DEAD || orangeState == OrangeState.DROPORANGE || orangeState == OrangeState.CRY)
		{
			return;
		}
		// Setting the state before waiting for the current final animation to stop means repeated
		// notifications are ignored.
		orangeState = OrangeState.CRY;
		StopFinalAnimation(false,CryAnimationAfterStop);
	}
	
	void CryAnimationAfterStop()
	{
		string groupName = "orangeDead";
		if (MainFile.Instance.part == 2)
		{
			groupName = itemSubject.activeSelf?"orangeDead_subject":"orangeDead";	
		}
		// The int Random.Range excludes its upper bound, so any index from 0 to Length−1 can come
		// up; an empty group throws.
		AnimationFinal[] finals =GetAnimationFinalArray(groupName);
		StartNonIdleAnimation(groupName,
		                      finals[Random.Range(0,finals.Length)].name
		                      ,StartIdleAnimations,true);
	}

	void JoyAnimationHandler (object sender)
	{
		if (orangeState ==  OrangeState.DEAD || orangeState == OrangeState.DROPORANGE || orangeState == OrangeState.JOY)
		{
			return;
		}
		orangeState = OrangeState.JOY;
		// Half the time the "sweat" clip and the whew sound come before the joy clip.
		if (Random.value>0.5f)
		{
			StopFinalAnimation(false,JoyAnimationAfterStop);
		}
		else
		{
			StopFinalAnimation(false,SweatBeforeJoy);
		}		
	}
	
	void SweatBeforeJoy()
	{
		if (!isPlayedWhew)
		{
			SoundManager.Instance.PlaySound("orange_whew");
			isPlayedWhew = true;
		}
		
		if (MainFile.Instance.part == 2)
		{
			StartNonIdleAnimation(itemSubject.activeSelf?"unic_subject":"unic",
			                      "sweat"
			                      ,JoyAnimationAfterStop,true);
		}
		else
		{
			StartNonIdleAnimation("unic",
			                  "sweat"
			                      ,JoyAnimationAfterStop,true);
		}
	}
	
	void JoyAnimationAfterStop()
	{
		string groupName = "sunshine";
		if (MainFile.Instance.part == 2)
		{
			groupName = itemSubject.activeSelf?"sunshine_subject":"sunshine";
		}
		AnimationFinal[] finals =GetAnimationFinalArray(groupName);
		StartNonIdleAnimation(groupName,
		                      finals[Random.Range(0,finals.Length)].name
		                      ,StartIdleAnimations,true);
		
		if (!wasPlayedJoySound && MainFile.Instance.part == 1)
		{
			wasPlayedJoySound = true;
			// The int Random.Range(1,3) gives 1 or 2, selecting "orange_laugh1" or
			// "orange_laugh2"; this runs only in part 1, once per init.
			SoundManager.Instance.PlaySound("orange_laugh"+Random.Range(1,3));
		}
	}
	
	/// <summary>
	/// Called directly rather than through a notification. It is blocked in more states than the
	/// other emotions, including CRY, HELMET and any finished level.
	/// </summary>
	public void ScareBombAnimationHandler ()
	{
		if (orangeState == OrangeState.SCARE_BOMB  || 
		    orangeState ==  OrangeState.DEAD || 
		    orangeState == OrangeState.SCARE || 
		    orangeState == OrangeState.DROPORANGE || 
		    orangeState == OrangeState.CRY ||
		    orangeState == OrangeState.HELMET ||
		    LevelControllerCO2.Instance.levelWinning || 
		    LevelControllerCO2.Instance.levelWon ||
		    LevelControllerCO2.Instance.levelWon ||
		    LevelControllerCO2.Instance.orangeIsDead ||
		    LevelControllerCO2.Instance.levelLost)
		{
			return;
		}
		orangeState = OrangeState.SCARE_BOMB;
		StopFinalAnimation(false,ScareBombAnimationAfterStop);
	}
	
	void ScareBombAnimationAfterStop()
	{
		
		if (MainFile.Instance.part == 2)
		{
			StartNonIdleAnimation(itemSubject.activeSelf? "unic_subject":"unic"
			                      ,"bombFear"
			                      ,StopScareBombAnimationHandler,true);
		}
		else
		{
			StartNonIdleAnimation("unic"
			                      ,"bombFear"
			                      ,StopScareBombAnimationHandler,true);
		}
	}
	
	void StopScareBombAnimationHandler ()
	{
		// Returns to idle only while still in SCARE_BOMB, so a state set during the clip, such as
		// DEAD, is kept.
		if (orangeState != OrangeState.SCARE_BOMB)
		{
			return;
		}
		ScareBombAnimationStopped();
	}
	
	void ScareBombAnimationStopped ()
	{
		orangeState = OrangeState.IDLE;
		StartIdleAnimations();
	}
	
	
	void ScareAnimationHandler (object sender)
	{
		if (orangeState == OrangeState.SCARE || orangeState ==  OrangeState.DEAD || orangeState == OrangeState.DROPORANGE || orangeState == OrangeState.JOY || orangeState == OrangeState.HELMET)
		{
			return;
		}
		orangeState = OrangeState.SCARE;
		StopFinalAnimation(false,ScareAnimationAfterStop);
		if (!isWasScareSound)
		{
			isWasScareSound = true;
			// Values 0 to 2 give a two-in-three chance of "orange_lookUp" and otherwise
			// "orange_oo".
			if (Random.Range(0,3)!=1)
			{
				SoundManager.Instance.PlaySound("orange_lookUp");
			}
			else
			{
				SoundManager.Instance.PlaySound("orange_oo");
			}
		}
	}
	
	void ScareAnimationAfterStop()
	{
		string groupName = "cloudHere";
		if (MainFile.Instance.part == 2)
		{
			groupName = itemSubject.activeSelf?"cloudHere_subject":"cloudHere";
		}
		AnimationFinal[] finals =GetAnimationFinalArray(groupName);
		StartNonIdleAnimation(groupName,
		                      finals[Random.Range(0,finals.Length)].name
		                      ,ScareAnimationStopped,true);
	}
	
	void StopScareAnimationHandler (object sender)
	{

		if (orangeState ==  OrangeState.DEAD || orangeState == OrangeState.DROPORANGE)
		{
			return;
		}
		ScareAnimationStopped();
	}
	
	/// <summary>
	/// If the level is already won when the scare ends, the orange moves on to joy instead of idle.
	/// </summary>
	void ScareAnimationStopped ()
	{
		orangeState = OrangeState.IDLE;
		if (!LevelControllerCO2.Instance.levelWon)
		{
			StartIdleAnimations();
		}
		else
		{
			JoyAnimationHandler(null);
		}
	}
	
	#endregion
	
	void CheckItems()
	{
		IdentifyItems();
		// In part 2 an active subject selects the "_subject" idle group and return frame; other
		// cases use "regular" and "first".
		if (MainFile.Instance.part == 2)
		{
			if (itemSubject.activeSelf)
			{
				FillIdleAnimationsArray("regular_subject");
				frameToReturn = "first_subject";
			}
			else
			{
				FillIdleAnimationsArray("regular");
				frameToReturn = "first";
			}
		}
		else
		{
			FillIdleAnimationsArray("regular");
			frameToReturn = "first";
		}
		if (_animation)
		{
			_animation.SetConcreteFrame(frameToReturn,0);
		}
	}
	
	/// <summary>
	/// Items are worn into named slots before CheckItems finds them by those names. Cap, subject
	/// and tail parts then get inactive physics, ready to drop later.
	/// </summary>
	public void WearOrange (GameObject[] polygonObjects)
	{
		WearAnimation (capFromLevel,"1000",
		               bodyFromLevel,"2000",
		               glassesFromLevel,"3000",
		               subjectFromLevel,"4000",
		               true);	
		CheckItems();
		PhysicItem(itemCap,polygonObjects);
		PhysicItem(itemSubject,polygonObjects);
		PhysicTailParts(polygonObjects);
	}
	
	void IdentifyItems()
	{
		// Resetting first means a slot missing from the first child stays null; part 2 code
		// reading itemSubject.activeSelf needs a "4000" slot.
		itemCap = null;
		itemBody = null;
		itemGlasses = null;
		itemSubject = null;
		Transform original = transform.GetChild(0);
		int childrenCount = original.childCount;
		for (int i =0;i<childrenCount;i++)
		{
			Transform pChild = original.GetChild(i);
			if (pChild.name == "1000")
			{
				itemCap = pChild.gameObject;
			}
			else if (pChild.name == "2000")
			{
				itemBody = pChild.gameObject;
			}
			else if (pChild.name == "3000")
			{
				itemGlasses = pChild.gameObject;
			}
			else if (pChild.name == "4000")
			{
				itemSubject = pChild.gameObject;
			}
		}		
	}
	
	public override void StartIdleAnimations()
	{
		// Cancelling first keeps a single 1 s timer across repeated calls. The HELMET state
		// survives, and every other state returns to IDLE.
		CancelInvoke("ChooseAndPlayIdleAnimation");
		InvokeRepeating("ChooseAndPlayIdleAnimation",0f,1f);
		StopFinalAnimation();
		idleAnimating = true;
		if (orangeState != OrangeState.HELMET)
		{
			orangeState = OrangeState.IDLE;
		}
	}

	protected override void OnDestroy()
	{ 
		// Removes the same five callbacks InitOrange added.
		base.OnDestroy();
		StopAllCoroutines();
		NotificationCenter.getI.removeCallback("SCARE_ANIMATION_NOTIFY",ScareAnimationHandler);
		NotificationCenter.getI.removeCallback("STOP_SCARE_ANIMATION_NOTIFY",StopScareAnimationHandler);
		NotificationCenter.getI.removeCallback("CRY_ANIMATION_NOTIFY",CryAnimationHandler);
		NotificationCenter.getI.removeCallback("JOY_ANIMATION_NOTIFY",JoyAnimationHandler);
		NotificationCenter.getI.removeCallback(Constants.USE_HELMET_NOTIFY,UseHelmetHandler);	
	}
}

/// <summary>
/// Dresses the orange but shows only the "oneFrameForDrop" frame and stays in DROPORANGE. That
/// state blocks collisions, most emotions and DeadOrange, while CheckDeadYAndLaser polls for
/// lasers.
/// </summary>
public class JKOrangeBigDrop : JKOrange
{
	void Start()
	{
		InitOrange();
		WearOrange(LevelControllerCO2.Instance.polygonObjects);
		_animation.SetConcreteFrame("oneFrameForDrop",0);
		orangeState = OrangeState.DROPORANGE;
	}
	
	void StartIdleForDropMessage()
	{
		// Starting idle animations resets the state to IDLE, which ends the drop mode.
		StartIdleAnimations();
	}
}
