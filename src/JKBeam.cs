using UnityEngine;

public class JKBeam : MonoBehaviour {

	//syncronised beams
	
	//we need two beams (2 frames of animation), because we want to change frames syncronised and unpredictble.
	
	public string beam1SpriteName;
	public string beam2SpriteName;

	public SpriteRenderer sr;
	private string layerForBeam;

	public int order;

	public Sprite beam1;
	public Sprite beam2;

	private bool isPaused;

	
	private int counterBeam;
	private int initCounterBeam = 3;
	
	//comes from BeamController
	public void Init (int zLayer) {
		layerForBeam = "z_" + (zLayer + 1);		//set layer with the good zOrders
		NotificationCenter.getI.addCallback(Constants.ANIMATION_PAUSE_NOTIFY, new NotificationCenter.callback(PauseActorHandler));
		NotificationCenter.getI.addCallback(Constants.ANIMATION_RESUME_NOTIFY, new NotificationCenter.callback(ResumeActorHandler));
	}
	
	//count calls to initCounterBeam
	//and change beam every initCounterBeam calls
	public void StartRay (bool play = true) {
		if (play) {
			if (counterBeam == initCounterBeam) {
				ChangeBeam();
				counterBeam = 0;
			}
			counterBeam++;
		}
	}

	public void InitOrigin () {
		if (!GameManager.highDevice) {
			beam1 = AnimationsStorage.GetSpriteFromDict(beam1SpriteName);
			beam2 = AnimationsStorage.GetSpriteFromDict(beam2SpriteName);
		}

		sr.sprite = beam1;
	}
	
	//beam changing!!
	//sorting layer changing also needed
	private void ChangeBeam () {
		if (isPaused) {
			return;
		}
		sr.sprite = sr.sprite == beam2 ? beam1 : beam2; 
		sr.sortingLayerName = layerForBeam;
		sr.sortingOrder = order;
	}
	
	//pause handler
	public void PauseActorHandler (object sender) {
		isPaused = true;
	}
	
	//resume handler
	public void ResumeActorHandler (object sender) {
		isPaused = false;
	}
	
	//when enemy get beam - it die
	public void OnCollisionEnter2D (Collision2D collision) {
		collision.collider.SendMessage("KillFromLaserMessage", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnDestroy () {
		NotificationCenter.getI.removeCallback(Constants.ANIMATION_PAUSE_NOTIFY, new NotificationCenter.callback(PauseActorHandler));	
		NotificationCenter.getI.removeCallback(Constants.ANIMATION_RESUME_NOTIFY, new NotificationCenter.callback(ResumeActorHandler));	
	}
}
