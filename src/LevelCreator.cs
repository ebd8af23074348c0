/*
 * Holds inspector-assigned prefabs, text assets and settings used to build a level. The class has
 * no methods, so other code reads every value. The defaults (null references, a scale of 0.02 and
 * a beam name prefix) apply until the inspector sets something else.
 */
using UnityEngine;

public class LevelCreator : MonoBehaviour {
	public TextAsset[] finalAnimationsCO2 = null;
	public GameObject backgroundCO2Prefab = null;
	public GameObject lineLimitCO2Prefab = null;
	public GameObject levelControllerPrefab = null;
	public GameObject cameraLevelPrefab = null;
	public GameObject levelUIPrefab = null;
	public GameObject kakaPrefab = null;
	public GameObject bompPiece1Prefab = null;
	public GameObject bompPiece2Prefab = null;
	public GameObject veterPrefab = null;
	public GameObject beamPrefab = null;
	public GameObject lineRulerPrefab = null;
	public GameObject fpsCounterPrefab = null;
	public GameObject levelStarEffectPrefab = null;
	public float scale = 0.02f;
	public TextAsset lineRulePropsTA = null;
	public GameObject orangeGuts = null;
	public GameObject[] polygonObjects = null;
	public string prefixLaserBeam = "beam_laser___";
}
