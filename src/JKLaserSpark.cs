/*
 * Sparkle shown at laser hit points: InitOrigin prepares the clip and each child's sprite, and
 * Start loops the "static" clip forever.
 */
using UnityEngine;

public class JKLaserSpark : JKAnimation {

    void Start () {
        InitJKAnimation ();
        AnimateSparkle ();
    }

    public void InitOrigin () {
        InitMovieClipBase ();
        Transform trans = _animation.transform;
        for (int i = 0; i < trans.childCount; i++) {
            trans.GetChild (i).GetComponent<HDSpriteHolder> ().SetSprite ();
        }
    }

    void AnimateSparkle () {
        StartNonIdleAnimation ("unic", "static", AnimateSparkle, true);
    }

}
