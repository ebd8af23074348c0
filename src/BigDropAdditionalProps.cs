/*
 * Inspector-set float values: a scale delta, left and right shifts, and a y shift.
 */
using UnityEngine;

public class BigDropAdditionalProps : MonoBehaviour {

	public float scaleDeltaRuleLine;
	public float leftShiftRuleLine;
	public float rightShiftRuleLine;
	public float yShift;
}
