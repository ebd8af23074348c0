/*
 * Once a second after start, this hides all MeinMenuOranges and then, every FlyingOrangesFrequency
 * seconds, may launch one of them at random. A launch only happens when no chosen orange is still
 * flying.
 */
using UnityEngine;

public class FlyingOrangesController : MonoBehaviour {

	public MeinMenuOranges[] flyingOranges;
	private MeinMenuOranges currentFlyingOrange;
	public int FlyingOrangesFrequency = 4;
	private int flyingOrangePointer;


	void Start()
	{	
		Invoke("StartFlying", 1.0f);
	}

	void StartFlying()
	{
		foreach(MeinMenuOranges orange in flyingOranges)
		{
			orange.gameObject.SetActive(false);
		}

		InvokeRepeating("CheckAndFlySomeone", FlyingOrangesFrequency, FlyingOrangesFrequency);
	}

	void CheckAndFlySomeone()
	{
		// Half of the checks are skipped at random.
		if(Random.Range(0, 2) == 1) return;

		if(currentFlyingOrange == null || !currentFlyingOrange.isFlying){

			int curPointer = Random.Range(0, flyingOranges.Length);
			// This avoids choosing the previous index again by stepping to the next one and
			// wrapping around. Example: with 3 oranges, a previous index of 2 and a roll of 2, the
			// step gives 3, which wraps to 0. With one orange, the same one is always chosen.
			if (curPointer == flyingOrangePointer)
			{
				curPointer++;
				if (curPointer == flyingOranges.Length)
				{
					curPointer = 0;
				}
			}
			flyingOrangePointer = curPointer;
			currentFlyingOrange = flyingOranges[flyingOrangePointer];
			currentFlyingOrange.Fly();
		}
	}
}
