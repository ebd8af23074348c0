/*
 * Holds a gamepad object reference; its Start does nothing.
 */
using UnityEngine;

public class PlatformGamePadHider : MonoBehaviour
{
    public GameObject gamepad;	

	void Start()
	{
	}
}
