/*
 * Moves a pooled sprite toward a target point held by the ventilator, fades it out near the end of
 * the trip, then hides it and hands it back to the ventilator's pool list. Init restores full
 * opacity and clears the fade flag on each reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JKVeter : MonoBehaviour
{

    public string veterSpriteName = "";

    public SpriteRenderer sr;

    public JKVentilator ventilatorRef;

    public int numVeter = 0;
    bool disappearing = false;

    public void Init(string layerPiece, int order, Vector2 startPoint, Vector2 endPoint, float time)
    {
        gameObject.SetActive(true);
        sr.sortingLayerName = layerPiece;
        sr.sortingOrder = order;
        disappearing = false;
        Color col = sr.color;
        col.a = 1;
        sr.color = col;
        // The target point is not passed here; MoveObject reads it from the ventilator on every
        // frame.
        StartCoroutine(MoveObject(transform, startPoint, time));
    }

    public void InitSpriteSoplya()
    {
        if(!GameManager.highDevice) return;
        sr.sprite = AnimationsStorage.GetSpriteFromDict(veterSpriteName);
    }

    IEnumerator MoveObject(Transform thisTransform, Vector3 startPos, float time)
    {
        float progress = 0.0f;
        float rate = 1.0f/time;
        while (progress < 1.0f)
        {
            // Past 70% of the trip the fade starts once; with time 2 the rate is 0.5, so this
            // happens after about 1.4 seconds.
            if (progress > 0.7f && !disappearing)
            {
                disappearing = true;
                StartCoroutine(DisappearVeter());
            }
            progress += Time.deltaTime * rate;
            thisTransform.position = Vector3.Lerp(startPos, ventilatorRef.raysArray[numVeter], progress);
            yield return null;
        }

    }

    IEnumerator DisappearVeter()
    {
        while (sr.color.a > 0)
        {
            Color col = sr.color;
            // Alpha drops by 0.1 every 0.03 seconds, so a fully opaque sprite fades out in roughly
            // a third of a second.
            col.a = col.a - 0.1f;
            sr.color = col;
            yield return new WaitForSeconds(0.03f);
        }
        gameObject.SetActive(false);
        ventilatorRef.soplyasArray.Add(this);
    }
}
