/*
 * Names sorting layers in declaration order, from Default and Triggers up to Cannon.
 */
using UnityEngine;

public enum SortingLayersMovieClip
{
    Default,
    Triggers,
    Static,
    Dynamic_1,
    Dynamic_2,
    Monsters,
    Blobs,
    DestroyingBricks,
    Bombs,
    Pieces,
    Blood,
    Fire,
    Explosion,
    CannonDulo,
    Cannon
}
