/*
 * A falling blob that plays a hit sound once, on its first contact with a "dynamic" or "static"
 * layer object. It then dies by stepping through kakaFrames and destroying itself. Death comes
 * after timeLive physics steps, or sooner through KillFromKakaKillerMessage or
 * KillFromLaserMessage. Both kill messages move it to the "piece" layer and speed up the frames.
 * Init must run first, since it starts the countdown and sets up the layers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class JKKaka : MonoBehaviour {
    public Sprite[] kakaFrames; // массив смертей кака
    public int timeLive; // через скко кадров-сукя умрем, если о хелу не убьет
    public Rigidbody2D kakaRigidBody;
    public Collider2D colliderKaka;
    public SpriteRenderer kakaSR;
    public float density;
    /// <summary>
    /// Index of the next death frame. It is never reset, so a restarted death animation continues
    /// from the current frame.
    /// </summary>
    private int framePoint;
    private float _delayFramesWhenUsual = 0.09f; //через сколько секунд меняются кадры ее смерти
    private int frameCount;
    private bool dying;
    private int dynamicLayerInt;
    private int staticLayerInt;
    private bool sounded;

    public void Init() { //инициализирует инта масок слоев 
        kakaRigidBody.bodyType = RigidbodyType2D.Dynamic;
        colliderKaka.density = density;
        // If kakaFrames is empty, the death animation shows nothing and destroys the object at
        // once.
        frameCount = kakaFrames.Length;
        StartCoroutine(KakaPause());
        dynamicLayerInt = LayerMask.NameToLayer("dynamic");
        staticLayerInt = LayerMask.NameToLayer("static");
    }

    public void InitSpritesOfKaka() { //подменяет спрайты на спрайты из словаря (только для мощных устройств)
        if(!GameManager.highDevice) return;
#pragma warning disable S1067 // Expressions should not be too complex
        for (int i = 0; i < kakaFrames.Length; i++) {
            // Each frame is replaced by the stored sprite with the same name.
            kakaFrames[i] = AnimationsStorage.GetSpriteFromDict(kakaFrames[i].name);
        }
        kakaSR.sprite = AnimationsStorage.GetSpriteFromDict(kakaSR.sprite.name);
#pragma warning restore S1067 // Expressions should not be too complex
    }

    IEnumerator KakaPause() {
        // One count per physics step. For example, with a 0.02 s fixed step, a timeLive of 100
        // lasts about 2 s.
        while (timeLive > 0) {
            timeLive--;
            yield return new WaitForFixedUpdate();
        }

        StartCoroutine(KakaDeadAnimation());
    }

    void OnCollisionEnter2D(Collision2D pCollision) {
        // Only the first qualifying contact makes a sound.
        if(sounded) return;
        if (pCollision.collider.gameObject.layer == dynamicLayerInt || pCollision.collider.gameObject.layer == staticLayerInt) {
            sounded = true;
            SoundManager.Instance.PlaySound("kakaHit");
        }
    }

    void KillFromKakaKillerMessage() {
        // Guards both kill paths. A natural death does not set dying, so a kill message can still
        // speed it up.
        if (dying) return;
        dying = true;
        gameObject.layer = LayerMask.NameToLayer("piece");
        // This stops the countdown or a running death animation before the faster one starts.
        StopAllCoroutines();
        // A delay this small advances about one frame per rendered frame.
        _delayFramesWhenUsual = 0.001f;
        StartCoroutine(KakaDeadAnimation());
    }

    void KillFromLaserMessage() {
        if (dying) return;
        dying = true;
        // As a kinematic body, it is no longer moved by gravity or collisions while its death
        // plays.
        kakaRigidBody.bodyType = RigidbodyType2D.Kinematic;
        gameObject.layer = LayerMask.NameToLayer("piece");
        StopAllCoroutines();
        _delayFramesWhenUsual = 0.01f;
        StartCoroutine(KakaDeadAnimation());
        SoundManager.Instance.PlaySound("kaka_dead_laser");
    }

    IEnumerator KakaDeadAnimation() {
        while (framePoint < frameCount) {
            kakaSR.sprite = kakaFrames[framePoint];
            framePoint++;
            yield return new WaitForSeconds(_delayFramesWhenUsual);
        }

        Destroy(gameObject);
    }
}
