/*
 * Serializable data for animations that nest three deep. A group holds final animations, and each
 * final holds a sequence of named animations with repeat counts. The constructors only copy their
 * arguments. In AnimationFinal, the frequency parameter comes before the array, unlike the field
 * order.
 */
using UnityEngine;

[System.Serializable]
public struct SysAnimation
{
	public string name;
	public short times;

	public SysAnimation(string pName, short pTimes)
	{
		name = pName;
		times = pTimes;
	}
}

[System.Serializable]
public struct AnimationFinal
{
	public string name;
	public short random;
	public SysAnimation[] sysAnimArray;
	public short freq;

	public AnimationFinal(string pName, short pRandom, short pFreq, SysAnimation[] pSysAnim)
	{
		name = pName;
		random = pRandom;
		sysAnimArray = pSysAnim;
		freq = pFreq;
	}
}

[System.Serializable]
public struct GroupsAnimations
{
	public string name;
	public short delay;
	public AnimationFinal[] animationsFinal;

	public GroupsAnimations(string pName, short pDelay, AnimationFinal[] pAnimationsFinal)
	{
		name = pName;
		delay = pDelay;
		animationsFinal = pAnimationsFinal;
	}
}
