/*
 * Models a bomb that arms on its first qualifying collision, plays a fuse animation whose end
 * calls Blow, and on a set frame of the explosion animation runs Push to hit everything inside the
 * radius. Start runs InitBomb, which converts the force, builds the raycast mask and creates
 * inactive pieces in advance; arming becomes possible only after a 0.5 s Invoke of CanFitil. While
 * the fuse burns, ThreatOrange polls the radius, and Blow stops it. A helmet notification blocks
 * arming, and another bomb's Push can call Blow, giving chain explosions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//класс, описывающий бомбу - толкается, взрывается, создаёт осколки, есть фитиль
public class JKBomb : JKAnimation
{
    /// <summary>
    /// Divisor that turns the serialized force into the impulse scale; it also divides the capped
    /// impulse in Push.
    /// </summary>
    public float koeffForce = 28.1f;
    /// <summary>
    /// Cap on xmlForce / mass in Push; above it the impulse switches to the capped formula.
    /// </summary>
    public float maksimum = 900f;
    /// <summary>
    /// Divisor for the part of xmlForce / mass that exceeds maksimum in the capped formula.
    /// </summary>
    public float step = 640f;
    public float radius;//радиус взрыва
    //добавка к длительности фитиля (в кадрах анимации)
    public float delay;
    public float force;//толкающая сила
    public int pieceCount;//кол-во осколков на взрыв
    public bool isBlowed;//взорвалась ли бомба
    /// <summary>
    /// Set when the fuse starts; it blocks a second fuse from OnCollisionEnter2D.
    /// </summary>
    public bool isFitiled;
    //префаб обломка бомбы
    public GameObject bombPiecePrefab;
    /// <summary>
    /// Pool filled by PreparePieces and read by index in Pieces, so its size matches pieceCount.
    /// </summary>
    public List<JKPiece> bombPieces = new List<JKPiece>();

    public int pieceOrder;//сортировочный слой для бомб
    /// <summary>
    /// Passed unchanged to every piece's Init along with its sorting order.
    /// </summary>
    public int zkaka;
    /// <summary>
    /// Stays false until CanFitil runs, so collisions in the first half second after Start do not
    /// arm the bomb.
    /// </summary>
    private bool canFitil;
    /// <summary>
    /// Divides the part-2 fuse frame delay; the default 1.5 makes that fuse shorter.
    /// </summary>
    public float additionalFixForDelay = 1.5f;
    private bool useHelmet;
    /// <summary>
    /// Mask for the line-of-sight raycasts in SomethingBetweenBombAndObject.
    /// </summary>
    private LayerMask bombRayCastLayer;
    /// <summary>
    /// Force before the division by koeffForce; Push uses it for the mass-based cap.
    /// </summary>
    private float xmlForce;

    private void Start()
    {
        InitBomb();
        StartIdleAnimations();
        // Arming is enabled half a second after spawn, not at once.
        Invoke("CanFitil", 0.5f);
        NotificationCenter.getI.addCallback(Constants.USE_HELMET_NOTIFY, UseHelmetHandler);
    }

    protected void InitBomb()
    {
        InitJKAnimation();
        // The raw value is kept before the division below: force 281 gives xmlForce 281 and force
        // 10 with koeffForce 28.1.
        xmlForce = force;
        if (MainFile.Instance.part == 1)
        {
            // In part 1 the radius is 25% larger, so 2 becomes 2.5.
            radius *= 1.25f;
        }
        force /= koeffForce;
        if (pieceCount == 0)
        {
            // A zero count falls back to five pieces.
            pieceCount = 5;
        }
        bombRayCastLayer = (1 << LayerMask.NameToLayer("kaka") | 1 << LayerMask.NameToLayer("piece") | 1 << LayerMask.NameToLayer("kakaKiller") | 1 << LayerMask.NameToLayer("laserBeam") | 1 << LayerMask.NameToLayer("drop"));
        // The mask is built from five named layers and then inverted, so raycasts hit every layer
        // except these.
        bombRayCastLayer = ~bombRayCastLayer;
        PreparePieces();
    }

    // Подготовка подловленных осколков.
    private void PreparePieces()
    {
        // Pieces get consecutive sorting orders from pieceOrder: with 10 and five pieces they get
        // 10 to 14.
        var zOrder = pieceOrder;
        for (int i = 0; i < pieceCount; i++)
        {
            GameObject piece = Instantiate(bombPiecePrefab);
            JKPiece jkPiece = piece.GetComponent<JKPiece>();
            jkPiece.Init(zkaka, zOrder);
            zOrder++;
            // Each piece is parked far away, kinematic and inactive, until Pieces releases it.
            piece.transform.position = new Vector3(-700f, 800f, 1f);
            jkPiece.rb.bodyType = RigidbodyType2D.Kinematic;
            bombPieces.Add(jkPiece);
            piece.SetActive(false);
        }
    }

    private void UseHelmetHandler(object sender)
    {
        // Nothing here clears this flag, so after the notification the bomb can no longer arm by
        // collision, and a present rigidbody becomes static.
        useHelmet = true;
        if (_rigidBody != null)
        {
            _rigidBody.bodyType = RigidbodyType2D.Static;
        }
    }

    protected void CanFitil()
    {
        canFitil = true;
    }

    private void OnCollisionEnter2D(Collision2D pCollision)
    {
        // Arms only once, never after blowing, only after the 0.5 s guard, only without a helmet,
        // and never from objects on the "piece" layer; exploded bombs move to that layer in Push.
        if (!isFitiled && !isBlowed && canFitil && useHelmet == false && pCollision.gameObject.layer != LayerMask.NameToLayer("piece"))
        {
            Fitil();
        }
    }

    //бомба фитилится (т.е. начинает запускать котэ)
    private void Fitil()
    {
        isFitiled = true;
        StopFinalAnimation();
        // The fuse length is measured in frames of the "vzryvaetsy" animation.
        var frames = _animation.GetFrameCountOfAnimation("vzryvaetsy");
        if (MainFile.Instance.part == 2)
        {
            // The per-frame delay is stretched so the fuse lasts frames + delay base frames. With
            // 20 frames, delay 10 and frameDelay 0.02, part 1 gives 0.02 × 2.833333 × 30 / 20 =
            // 0.085 s per frame, and part 2 gives 0.02 × 1.76471 / 1.5 × 1.5 ≈ 0.0353 s.
            delayBetweenFrames = (frames + delay) * (MainFile.Instance.frameDelay * 1.76471f / additionalFixForDelay) / frames;
        }
        else
        {
            delayBetweenFrames = (frames + delay) * (MainFile.Instance.frameDelay * 2.833333f) / frames;
        }
        // Blow is the callback that runs when the fuse animation finishes.
        StartNonIdleAnimation("unic", "fitil", Blow);
        // Started by name so Blow can stop it with StopCoroutine("ThreatOrange").
        StartCoroutine("ThreatOrange");
        if (MainFile.Instance.part == 2)
        {
            // In part 2 a bomb without a rigidbody uses the dynamite sound.
            if (_rigidBody != null)
            {
                SoundManager.Instance.PlaySound("bombsFitil");
            }
            else
            {
                SoundManager.Instance.PlaySound("dynamitsFitil");
            }
        }
        else
        {
            SoundManager.Instance.PlaySound("bombsFitil");
        }
    }

    private IEnumerator ThreatOrange()
    {
        while (true)
        {
            // Same scaled circle that Push uses, checked every 0.4 s.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius * heightPhysics);
            foreach (Collider2D c in colliders)
            {
                // Only non-trigger orange colliders with a clear line of sight are scared.
                if (c.tag == "orange" && !c.isTrigger && !SomethingBetweenBombAndObject(c))
                {
                    c.GetComponent<JKOrange>().ScareBombAnimationHandler();
                }
            }
            yield return new WaitForSeconds(0.4f);
        }
    }

    //Фитиль прогорает - запускается кот.
    public void Blow()
    {
        // Guard so that repeated Blow calls, such as from several neighbouring explosions, run the
        // explosion once.
        if (isBlowed) { return; }
        isBlowed = true;
        isFitiled = true;
        if (_rigidBody != null)
        {
            // The bomb stops and turns kinematic, so the explosion stays where it started.
            _rigidBody.velocity = Vector2.zero;
            _rigidBody.bodyType = RigidbodyType2D.Kinematic;
        }
        StopCoroutine("ThreatOrange");
        if (MainFile.Instance.part == 2)
        {
            // Restores the unstretched frame delay for the explosion animation.
            delayBetweenFrames = MainFile.Instance.frameDelay * 1.76471f;
        }
        else
        {
            delayBetweenFrames = MainFile.Instance.frameDelay * 2.833333f;
        }
        StopFinalAnimation();
        // KillBomb runs when the explosion animation ends; Push is attached below as the frame
        // action.
        StartNonIdleAnimation("unic", "boom", KillBomb, false);
        if (MainFile.Instance.part == 1)
        {
            // Part 1 uses a fixed 0.021 s per frame and runs Push on frame 4; other parts use the
            // value above and frame 6.
            _animation.ChangeDelayBetweenFrames(0.021f);
            _animation.frameNumberAction = 4;
        }
        else
        {
            _animation.ChangeDelayBetweenFrames(delayBetweenFrames);
            _animation.frameNumberAction = 6;
        }
        _animation.actionToPlayAfterFrame = Push;

        if (MainFile.Instance.part == 2)
        {
            if (_rigidBody != null)
            {
                SoundManager.Instance.PlaySound("bombsExplosion");
            }
            else
            {
                SoundManager.Instance.PlaySound("dynamitsExplosion");
            }
        }
        else
        {
            SoundManager.Instance.PlaySound("bombsExplosion");
        }
    }

    //Вычисление объектов для толкания и создания для них радиуса, вызывается когда бомба взрывается.
    private void Push()
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius * heightPhysics);
        // Records bodies already pushed, so a body with several colliders in range gets one
        // impulse.
        var pushedObjects = new List<GameObject>();
        foreach (Collider2D c in colliders)
        {
            if (c.gameObject == gameObject)
            {
                continue;
            }
            var shielded = false;
            // Line-of-sight shielding applies only in part 2; in part 1 everything in the circle
            // is hit.
            if (MainFile.Instance.part == 2)
            {
                shielded = SomethingBetweenBombAndObject(c);
            }
            if (c.tag == "orange" && !shielded && !c.isTrigger)
            {
                // An orange is killed here and then still reaches the push branch below, because
                // only bombs take the other branch.
                c.GetComponent<JKOrange>().DeadOrange(false);
            }
            if (c.tag == "bomb" && !shielded && !c.isTrigger)
            {
                // Other bombs in range blow up instead of being pushed.
                c.GetComponent<JKBomb>().Blow();
            }
            else
            {
                Rigidbody2D rb = c.GetComponent<Rigidbody2D>();
                if (rb != null && !shielded)
                {
                    Vector2 direction = c.transform.position - transform.position;  // радиус-вектор.
                    direction.Normalize();
                    // The impulse is multiplied by how many of this body's colliders lie in the
                    // circle; two colliders in range double it.
                    var overlapCount = CrossArraysOfColliders(c.GetComponents<Collider2D>(), colliders);
                    Vector2 impulse = direction * this.force * overlapCount;

                    if ((xmlForce / rb.mass) > maksimum)
                    {
                        // Example: xmlForce 1800 on mass 1 gives a ratio of 1800, which is over
                        // 900, so the impulse is (900 + 900 / 640) / 28.1 ≈ 32.08 per overlap
                        // instead of 1800 / 28.1 ≈ 64.06. With mass 2 the ratio is exactly 900, so
                        // the uncapped value is used.
                        impulse = ((rb.mass * maksimum) + (((xmlForce / rb.mass) - maksimum) / step)) * direction / koeffForce * overlapCount;
                    }

                    if (c.tag == "orange")
                    {
                        // Oranges receive a tenth of the impulse.
                        impulse *= 0.1f;
                    }
                    if (!pushedObjects.Contains(rb.gameObject))
                    {
                        pushedObjects.Add(rb.gameObject);
                        // Applied at the centre of mass, so the impulse adds no spin.
                        rb.AddForceAtPosition(impulse, rb.worldCenterOfMass, ForceMode2D.Impulse);
                    }
                }
            }
        }

        // Glass is broken in a second pass that always checks line of sight, whatever the part.
        foreach (Collider2D c in colliders)
        {
            if (c.tag == "glass" && !SomethingBetweenBombAndObject(c))
            {
                c.GetComponent<JKGlass>().FullBreak(true);
            }
        }
        _collider.isTrigger = true;
        // As a trigger on the "piece" layer, the spent bomb no longer arms other bombs by contact,
        // and the raycast mask ignores it.
        gameObject.layer = LayerMask.NameToLayer("piece");
        // Fragments are released after the push, followed by the background shake.
        Pieces();
        LevelControllerCO2.Instance.ShakeBackground();
    }

    // Проверка на наличаи пересечения в массиве двух коллайдеров
    private int CrossArraysOfColliders(Collider2D[] pArray1, Collider2D[] pArray2)
    {
        // Counts how many colliders of the first array also appear in the second; in Push this is
        // at least 1, because the collider found is in both.
        var result = 0;
        foreach (Collider2D c1 in pArray1)
        {
            foreach (Collider2D c2 in pArray2)
            {
                if (c1 == c2) { result++; }
            }
        }
        return result;
    }

    private bool SomethingBetweenBombAndObject(Collider2D pCollider)
    {
        Vector3 destination = pCollider.transform.position - transform.position;
        // The first ray aims at the target's transform position; the target counts as visible if
        // it is the first thing hit.
        RaycastHit2D raycast = Physics2D.Raycast(transform.position, destination, destination.magnitude, bombRayCastLayer);
        if (raycast.collider == pCollider)
        {
            return false;
        }
        // Extra probe points come from this bomb's JKMCProp and are moved into the target's space;
        // the target counts as shielded only if no ray hits it first, including rays that hit
        // nothing.
        Vector2[] pointsForRaycast = GetComponent<JKMCProp>().pointsForRaycast;
        foreach (Vector2 point in pointsForRaycast)
        {
            destination = pCollider.transform.TransformPoint(point) - transform.position;
            raycast = Physics2D.Raycast(transform.position, destination, destination.magnitude, bombRayCastLayer);
            if (raycast.collider == pCollider)
            {
                return false;
            }
        }
        return true;
    }

    //Выбрасывание и исчезновение осколков.
    private void Pieces()
    {
        for (int q = 0; q < pieceCount; q++)
        {
            var jkPiece = bombPieces[q];
            jkPiece.gameObject.SetActive(true);
            jkPiece.rb.bodyType = RigidbodyType2D.Dynamic;
            // Each piece is placed under the bomb's parent at the bomb's position and begins to
            // disappear.
            jkPiece.transform.parent = transform.parent;
            jkPiece.transform.position = transform.position;
            jkPiece.StartDisappear();
            // With force 10, fixForce is 0.2: the x impulse falls in [-1, 1], the y impulse in
            // [0.8, 1.4], and the torque is a value in [-0.2, 0.2] divided by one in [1, 3].
            var fixForce = force * 0.02f;
            jkPiece.rb.AddForce(new Vector2(UnityEngine.Random.Range(-5f * fixForce, 5f * fixForce), UnityEngine.Random.Range(4f * fixForce, 7f * fixForce)), ForceMode2D.Impulse);
            jkPiece.rb.AddTorque(UnityEngine.Random.Range(-1f * fixForce, 1f * fixForce) / UnityEngine.Random.Range(5f * fixForce, 15f * fixForce), ForceMode2D.Impulse);
        }
    }

    private void KillBomb()
    {
        Debug.Log("destroy bomb");
        // Called when the explosion animation finishes.
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        StopAllCoroutines();
        // Unsubscribes so the helmet notification no longer reaches this destroyed object.
        NotificationCenter.getI.removeCallback(Constants.USE_HELMET_NOTIFY, UseHelmetHandler);
    }
}
