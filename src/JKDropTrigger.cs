/*
 * Checks every 0.07 s whether this actor touches another body and stores the result in
 * canBeDropped.
 */
using UnityEngine;

public class JKDropTrigger : MonoBehaviour {
    
    private BaseActor _body;
    public bool canBeDropped = true;

    public void Awake()
    {
        _body = GetComponent<BaseActor>();
        InvokeRepeating("CheckTrigger", 0.07f, 0.07f);
    }

    public void CheckTrigger()
    {
        canBeDropped = !JKUtils.CheckIfBodyTouchingAnotherBody(_body);
    }
}
