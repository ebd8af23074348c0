/*
 * A collectable star. Start adds a trigger circle collider, briefly plays two throwaway copies of
 * the star effects, and keeps one effect instance inactive for later. While showed is true and the
 * star is uncollected, Update tests each new touch or left click. A hit on this object's collider
 * plays the effect at the star and notifies animalWithStar.
 */
using UnityEngine;


public class StarController : MonoBehaviour {

	
	public float starRadius;	
	public JKAnimationWithCoin animalWithStar;	
	public bool showed;

	public float scaleForCollider;
	private CircleCollider2D starTrigger;

	private ParticleSystem startParticleSystem;

	private ParticleSystem startParticleSystemForPreload;
    private ParticleSystem startParticleSystemWinScreenForPreload;

	private bool isStarCollected;

	void Start () {						

		starTrigger = gameObject.AddComponent<CircleCollider2D>();		
		// The radius is starRadius divided by scaleForCollider, so 0.6 and 2 give 0.3.
		starTrigger.radius = starRadius/scaleForCollider;
		starTrigger.isTrigger = true;

		startParticleSystemForPreload = Instantiate(LevelControllerCO2.Instance.levelStarEffectPrefab).GetComponent<ParticleSystem>(); 
		startParticleSystemForPreload.GetComponent<Renderer>().sortingLayerName = "Default";
		startParticleSystemForPreload.Play();

        startParticleSystemWinScreenForPreload = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
        startParticleSystemWinScreenForPreload.GetComponent<Renderer>().sortingLayerName = "Default";
        startParticleSystemWinScreenForPreload.Play();

        // The preload copies play for 0.1 s and are then destroyed.
        Invoke("KillPreloadStarEffect", 0.1f);

        
        startParticleSystem = Instantiate(LevelControllerCO2.Instance.levelStarEffectPrefab).GetComponent<ParticleSystem>(); 
		startParticleSystem.Stop();
		startParticleSystem.gameObject.SetActive(false);

	}
	
	void KillPreloadStarEffect() {
		Destroy(startParticleSystemForPreload.gameObject);
        Destroy(startParticleSystemWinScreenForPreload.gameObject);
	}

	private void _Touch(Vector3 __pos) {		
		__pos = Camera.main.ScreenToWorldPoint(__pos);
		// The star counts as hit when its collider is among those under the point, even if other
		// colliders overlap it.
		Collider2D[] colliders = Physics2D.OverlapPointAll(__pos);				
		foreach(Collider2D col in colliders) {			
			if (col.gameObject == gameObject) {				
				StarCollected();
				break;
			}
		}
	}

	private void StarCollected() {
		startParticleSystem.gameObject.SetActive(true);
		startParticleSystem.Play();
		startParticleSystem.transform.position = this.transform.position;	
		// Setting isStarCollected stops Update from testing input, so each star is collected only
		// once.
		isStarCollected = true;
		animalWithStar.CallBackFromStar_Collected();
	}

	public void HideStar() {
		gameObject.SetActive(false);
	}

	void Update () {

		if (showed && !isStarCollected) {

			if ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ) {
				
				// On mobile, only the first touch is tested, and only in the frame it begins.
				if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) {
				
					_Touch(Input.touches[0].position);
					
				}
				
			}else {
				
				if (Input.GetMouseButtonDown (0)) {
				
				_Touch(Input.mousePosition);
				
			}
				
			}

		}


	}

}
