/*
 * Glass without the timed arming: StartIdleForDropMessage starts idling and enables breaking.
 */
using UnityEngine;

public class JKGlassDrop : JKGlass {
    private void Start() {
        InitGlass();
        _animation.SetConcreteFrame("first", 0);
    }

    private void StartIdleForDropMessage() {
        StartIdleAnimations();
        CanBeBroken();
    }
}
