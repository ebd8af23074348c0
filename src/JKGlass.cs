/*
 * Turns a pane into physics shards and breaks it on impact. CreateGlass builds the shards from the
 * numbered children of the first child, each with a disabled polygon collider and a kinematic
 * body. Half a second after Start, a collision with a collider tagged "heavy" picks a crack
 * animation, from onlyOneAnimationForGlass or from the contact point. When that animation ends,
 * FullBreak releases the shards into physics and destroys the pane.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class JKGlass : JKAnimation {
    /// <summary>
    /// Stays false until CanBeBroken runs, so both OnCollisionEnter2D and FullBreak do nothing
    /// before then.
    /// </summary>
    private bool canBeBroken;
    private bool broken;
    /// <summary>
    /// Once Break sets this, later heavy hits are ignored, so only one crack animation starts.
    /// </summary>
    private bool breaking; // если в процессе перехода к broken - то сюда
    public JKPiece[] glassPieces;
    /// <summary>
    /// When non-empty, every crack uses this animation instead of the position-based choice.
    /// </summary>
    public String onlyOneAnimationForGlass;
    private Vector3 collisionVelocity;

    // Use this for initialization
    void Start() {
        InitGlass();
        StartIdleAnimations();
        // Called by method name, so renaming CanBeBroken stops the pane from ever becoming
        // breakable.
        Invoke("CanBeBroken", 0.5f);
    }

    protected void InitGlass() {
        InitJKAnimation();
    }

    public void CreateGlass(GameObject[] polygonArray) {
        // Блочный вариант
        InitMovieClipBase();
        _animation.SetConcreteFrame("pieces", 0);
        List<JKPiece> glassPiecesArray = new List<JKPiece>();
        for (int i = 0; i < transform.GetChild(0).childCount; i++) {
            Transform child = transform.GetChild(0).GetChild(i);
            bool add = false;
            double partNumber = Convert.ToDouble(child.name);
            double partTag = partNumber / 5000.0;
            // Both tests together accept only names strictly between 5000 and 6000. For example,
            // "5012" gives 1.0024 and is kept, while "5000" gives exactly 1 and "6000" fails the
            // first test.
            if (partNumber < 6000 && partTag > 1 && partTag < 2) {
                add = true;
            }
            if (add) {
                JKPiece jkPiece = child.gameObject.AddComponent<JKPiece>();
                SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
                string spriteName = spriteRenderer.sprite.name;
                // Collider
                PolygonCollider2D polygonCollider2D = child.gameObject.AddComponent<PolygonCollider2D>();
                // Points come from the polygon in polygonArray that matches the sprite name. The
                // collider stays disabled while the pane is intact.
                polygonCollider2D.points = JKUtils.GetPolygonColliderForSprite(polygonArray, spriteName).points;
                polygonCollider2D.enabled = false;
                //Physical2D
                Rigidbody2D rigidbody2D =
                    jkPiece.rb = child.gameObject.AddComponent<Rigidbody2D>();
                // Kinematic keeps the shard in place until FullBreak. The fixed mass of 1.3 sets
                // how far the impulses throw it.
                rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
                rigidbody2D.useAutoMass = false;
                rigidbody2D.mass = 1.3f;
                rigidbody2D.angularDrag = 0.01f;
                // i counts all children, including skipped ones, so the numbers passed may have
                // gaps.
                jkPiece.Init(gameObject.layer, 10000 + i);
                jkPiece.gameObject.layer = LayerMask.NameToLayer("piece");
                glassPiecesArray.Add(jkPiece);
            }
        }
        glassPieces = glassPiecesArray.ToArray();
        _animation.SetConcreteFrame("first", 0);
    }

    public void OnCollisionEnter2D(Collision2D collision) {
        if (breaking || broken || !canBeBroken) return;

        if (collision.collider.tag == "heavy") {
            collisionVelocity = collision.relativeVelocity;
            String crackAnimation = onlyOneAnimationForGlass;
            if (onlyOneAnimationForGlass == null || onlyOneAnimationForGlass.Length == 0) {
                // The contact point is moved into local space and scaled by the x scale only, then
                // tested against the clip's size.
                crackAnimation = GetNameOfCrack(transform.InverseTransformPoint(collision.contacts[0].point) * transform.localScale.x);
            }
            Break(crackAnimation);
        }
    }

    /// <summary>
    /// Points at or beyond the side edges, within the height, give crack_6 on the left and crack_7
    /// on the right. Other points use five bands: crack_1 to crack_5 above the centre line and
    /// crack_8 to crack_12 below it. With width 100, halfWidth is 50 and widthChunk is 20, so the
    /// bands are [-50,-30), [-30,-20), [-20,10), [10,30) and [30,50). Thus (0,10) gives crack_3. A
    /// point with y exactly 0 falls through to crack_1.
    /// </summary>
    private String GetNameOfCrack(Vector2 localPoint) {
        float widthChunk = widthMovieClip / 5; // надо/5, потому что проще вносить вручную правки в reg_crack
        float halfWidth = widthMovieClip / 2;
        float halfHeight = heightMovieClip / 2;

        // справа слева
        if (localPoint.y <= halfHeight && localPoint.y >= -halfHeight && localPoint.x <= -halfWidth) {
            return "crack_6";
        }

        if (localPoint.y <= halfHeight && localPoint.y >= -halfHeight && localPoint.x >= halfWidth) {
            return "crack_7";
        }

        // верх
        if (localPoint.y > 0) {
            if (localPoint.x >= -halfWidth && localPoint.x < -(widthChunk + widthChunk / 2)) {
                return "crack_1";
            }

            if (localPoint.x >= -(widthChunk + widthChunk / 2) && localPoint.x < -widthChunk) {
                return "crack_2";
            }

            if (localPoint.x >= -widthChunk && localPoint.x < widthChunk / 2) {
                return "crack_3";
            }

            if (localPoint.x >= widthChunk / 2 && localPoint.x < widthChunk / 2 + widthChunk) {
                return "crack_4";
            }

            if (localPoint.x >= widthChunk / 2 + widthChunk && localPoint.x < halfWidth) {
                return "crack_5";
            }
        }
        // низ
        else if (localPoint.y < 0) {
            if (localPoint.x >= -halfWidth && localPoint.x < -(widthChunk + widthChunk / 2)) {
                return "crack_8";
            }

            if (localPoint.x >= -(widthChunk + widthChunk / 2) && localPoint.x < -widthChunk) {
                return "crack_9";
            }

            if (localPoint.x >= -widthChunk && localPoint.x < widthChunk / 2) {
                return "crack_10";
            }

            if (localPoint.x >= widthChunk / 2 && localPoint.x < widthChunk / 2 + widthChunk) {
                return "crack_11";
            }

            if (localPoint.x >= widthChunk / 2 + widthChunk && localPoint.x < halfWidth) {
                return "crack_12";
            }
        }

        return "crack_1";
    }

    /// <summary>
    /// FullBreakAfterAnimation runs when the crack animation finishes. FullBreak still checks
    /// canBeBroken at that moment.
    /// </summary>
    public void Break(String pAnimation = "crack_3") {
        breaking = true;
        StopFinalAnimation();
        StartNonIdleAnimation("unic", pAnimation, FullBreakAfterAnimation);
        SoundManager.Instance.PlaySound("glassesCracking");
    }

    /// <summary>
    /// A parameterless callback, so FullBreak runs with its default force.
    /// </summary>
    private void FullBreakAfterAnimation() {
        FullBreak();
    }

    public void FullBreak(bool pWithForce = true) {
        if (broken || !canBeBroken) return;
        broken = true;
        StopFinalAnimation();
        SoundManager.Instance.PlaySound("glassesBreaking");
        foreach (JKPiece jkPiece in glassPieces) {
            // Moving the shards to the pane's parent keeps them alive when Destroy removes the
            // pane.
            jkPiece.transform.parent = transform.parent;
            jkPiece.ActivePhysics();
            jkPiece.StartDisappear();
            if (pWithForce) {
                // Each shard gets a random impulse of up to ±5.5 on x and ±5.1 on y, and a spin
                // between -0.13 and 0.15.
                jkPiece.rb.AddForce(new Vector2(Random.Range(-5.5f, 5.5f), Random.Range(-5.1f, 5.1f)), ForceMode2D.Impulse);
                jkPiece.rb.AddTorque(Random.Range(-0.13f, 0.15f), ForceMode2D.Impulse);
            }
        }

        Destroy(gameObject);
    }

    protected void CanBeBroken() {
        canBeBroken = true;
    }
}
