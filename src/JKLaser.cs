/*
 * Every Update, the laser casts a ray from start along end, rotated by the object's Z angle. The
 * ray reflects off colliders tagged "glass" and stops at anything else, and it kills "orange"
 * objects and blows "bomb" objects it reaches. RebuildSparkles places one pooled beam between
 * consecutive hit points and one sparkle at each point. A single looping spark sound serves all
 * lasers through static fields: lasers register in whoNeedSparkSoundArray during Update, and the
 * first laser started plays or stops the loop in LateUpdate, then clears the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class JKLaser : JKAnimation {
    public int zBeam;
    public Vector2 start;
    public Vector2 end;
    public float maxBeamLenght;
    /// <summary>
    /// Beam segment i gets order beamZ + i, so later reflections are ordered above earlier ones.
    /// </summary>
    public int beamZ;
    public GameObject beamPrefab;
    public GameObject laserSparklePrefab;
    
    /// <summary>
    /// Filled with 20 beams in Start. This caps a traced path at 20 segments.
    /// </summary>
    private List<JKBeam> beams = new List<JKBeam>();
    /// <summary>
    /// Computed once in Start, so rotating the laser later does not change its aim.
    /// </summary>
    private Vector2 firstDirection;
    private Vector2 oldDirection;
    private LayerMask laserLayer;
    /// <summary>
    /// The longest raycast per segment, and the length drawn when nothing is hit.
    /// </summary>
    private const float maxMultiplierForBeam = 15;
    
    //sparkles at the hit points
    private List<GameObject> sparkles = new List<GameObject>();
    
    // for sparks sounds
    private AudioClipData sparklesAudio;
    private bool needSparkSound;
    /// <summary>
    /// The first laser to run Start claims the sound. Only that laser gets addedNotifyForSound and
    /// drives the shared loop.
    /// </summary>
    public static GameObject whoSounding = null;
    /// <summary>
    /// Rebuilt each frame: filled during Update and cleared by the owner in LateUpdate.
    /// </summary>
    public static ArrayList whoNeedSparkSoundArray = new ArrayList();
    private bool addedNotifyForSound;
    
    void Start() {
        InitJKAnimation();
        AnimateLaser();
        firstDirection = new Vector2(end.x, end.y);
        // start itself is used as given, as a world-space point. Only the direction is rotated.
        firstDirection = Quaternion.Euler(0, 0, transform.eulerAngles.z) * firstDirection;
        laserLayer = (1 << LayerMask.NameToLayer("static")) |
                 (1 << LayerMask.NameToLayer("dynamic")) | (1 << LayerMask.NameToLayer("bombStatic"));
        // The prefabs are prepared before any copies are made from them.
        beamPrefab.GetComponent<JKBeam>().InitOrigin();
        laserSparklePrefab.GetComponent<JKLaserSpark>().InitOrigin ();
        //init beams
        for (int i = 0; i < 20; i++) {
            GameObject beamObject = Instantiate(beamPrefab);
            JKBeam jkBeam = beamObject.GetComponent<JKBeam>();
            jkBeam.Init(zBeam);
            beams.Add(jkBeam);
            beamObject.SetActive(false);
            jkBeam.StartRay(false);
        }
        
        // Лупер для спарклов
        if (whoSounding == null) {
            whoSounding = gameObject;
            addedNotifyForSound = true;
        }
        
        NotificationCenter.getI.addCallback(Constants.STOP_LOOPED_SOUND_NOTIFY, StopLoopedSound);
    }

    private void StopLoopedSound(object sender) {
        if (addedNotifyForSound) SoundManager.Instance.StopSound(sparklesAudio, true);
    }

    public override void PauseActorHandler(object sender) {
        base.PauseActorHandler(sender);
        if (addedNotifyForSound) {
            SoundManager.Instance.StopSound(sparklesAudio, true);
            // Dropping the clip makes the next PlaySparkleSound request a fresh looping sound.
            sparklesAudio = null;
        }
    }

    public override void ResumeActorHandler(object sender) {
        base.ResumeActorHandler(sender);
    }

    void AnimateLaser() {
        // Passing itself as the finish callback restarts the "static" clip endlessly.
        StartNonIdleAnimation("unic", "static", AnimateLaser, true); // перезапуск анимашки
    }

    LaserHitData RayCastLaser(Vector2 startRay, Vector2 direction) {
        RaycastHit2D hit = Physics2D.Raycast(startRay, direction, maxMultiplierForBeam, laserLayer);
        if (hit.collider != null) {
            return new LaserHitData {obj = hit.collider.gameObject, point = hit.point, normal = hit.normal};
        }

        // An empty result with a null obj marks a miss.
        return new LaserHitData();
    }

    /// <summary>
    /// Sparkles are recreated only when the point count changes; otherwise the existing ones are
    /// moved. Beam i runs from the previous point (start for i = 0) to point i. It is rotated by
    /// atan2, placed at the midpoint, and scaled on x by 0.001 times the distance, so 5 units gives
    /// 0.005. Beams past the last point are hidden.
    /// </summary>
    private void RebuildSparkles(List<Vector2> pointOfHits, bool clearOldSparkles) {
        if (clearOldSparkles) {
            for (int i = 0; i < sparkles.Count; i++) {
                Destroy(sparkles[i]);
            }
            sparkles.Clear();

            for (int i = 0; i < pointOfHits.Count; i++) {
                GameObject sparkle = Instantiate(laserSparklePrefab);
                sparkles.Add(sparkle);
            }
        }

        Vector2 tempStart = start;
        for (int i = 0; i < pointOfHits.Count; i++) {
            sparkles[i].transform.position = pointOfHits[i];

            GameObject beamGO = beams[i].gameObject;
            beamGO.SetActive(true);
            beams[i].StartRay();
            beamGO.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(pointOfHits[i].y - tempStart.y, pointOfHits[i].x - tempStart.x) * Mathf.Rad2Deg);

            Vector3 beamScale = beamGO.transform.localScale;

            beamScale.x = 0.001f * Vector2.Distance(tempStart, pointOfHits[i]);
            beamGO.transform.localScale = beamScale;
            beamGO.transform.position = (Vector2) Vector3.Lerp(tempStart, pointOfHits[i], 0.5f);
            
            beams[i].order = beamZ + i;
            tempStart = pointOfHits[i];
        }

        for (int i = pointOfHits.Count; i < beams.Count; i++) {
            beams[i].gameObject.SetActive(false);
            beams[i].StartRay(false);
        }
        
        //sparkles sound prepare 
        if (needSparkSound) AddMeInSparkNeed(this.gameObject);
        else RemoveMeFromSparkNeed(this.gameObject);
    }

    /// <summary>
    /// Skips duplicates, so each laser appears at most once per frame.
    /// </summary>
    public static void AddMeInSparkNeed(GameObject obj) {
        if (!whoNeedSparkSoundArray.Contains(obj)) whoNeedSparkSoundArray.Add(obj);
    }

    public static void RemoveMeFromSparkNeed(GameObject obj) {
        whoNeedSparkSoundArray.Remove(obj);
    }

    public void PlaySparkleSound() {
        // The clip is requested only once. Later calls just resume its audio source if it has
        // stopped.
        if (sparklesAudio == null) {
            sparklesAudio = SoundManager.Instance.PlaySound("laser_sparks_sound", true);
        }
        else if (!sparklesAudio.audioSourceFader.audioSource.isPlaying) {
            sparklesAudio.audioSourceFader.audioSource.Play();      
        }
    }
    
    public void StopSparkleSound() {
        if (sparklesAudio != null) {
            sparklesAudio.audioSourceFader.audioSource.Stop();
        }
    }

    void Update() {
        if (isPaused) return;
        LaserHitData laserHitData = RayCastLaser(start, firstDirection); //проводим луч
        oldDirection = firstDirection; //старые данные для частичного отражения луча

        List<Vector2> pointOfHits = new List<Vector2>();
        bool isSparkle = false;

        // Each pass adds one point. The loop ends on a miss, on a non-glass hit, or when the pool
        // limit is reached.
        while (true) {
            Vector2 tempStart = start;
            if (pointOfHits.Count > 0) tempStart = pointOfHits[pointOfHits.Count - 1];
            if (laserHitData.obj == null) {
                // For example, an unrotated end of (1,0) with no hit draws a point 15 units to the
                // right of the segment start.
                pointOfHits.Add(tempStart + oldDirection * maxMultiplierForBeam);
                break;
            }

            isSparkle = true;

            //если попали не в стекло - луч здесь заканчивается
            if (laserHitData.obj.tag != "glass") {
                if (laserHitData.obj.tag == "orange") {
                    laserHitData.obj.GetComponent<JKOrange>().DeadOrangeFromlaser();
                }
                else if (laserHitData.obj.tag == "bomb") {
                    laserHitData.obj.GetComponent<JKBomb>().Blow();
                }

                pointOfHits.Add(laserHitData.point);
                break;
            }

            // если луч бьет строго навстречу нормали или лучи кончились - то кончаем с рассчетами лучей, рисуем только до этой точки
            if (Vector2.Angle(oldDirection, laserHitData.normal) == 180 || pointOfHits.Count == beams.Count - 1) {
                pointOfHits.Add(laserHitData.point);
                needSparkSound = true;
                break;
            }

            //если попали в стекло - рассчитываем отражение
            pointOfHits.Add(laserHitData.point);
            oldDirection = Vector2.Reflect(oldDirection, laserHitData.normal);

            //пускаем рейкаст заного
            laserHitData = RayCastLaser(laserHitData.point, oldDirection);
        }

        // Sparks sound whenever the ray hit any collider this frame.
        needSparkSound = isSparkle;
        RebuildSparkles(pointOfHits, pointOfHits.Count != sparkles.Count);
    }
    
    private void LateUpdate() {
        // LateUpdate runs after every laser's Update, so the owner sees all registrations for this
        // frame before it clears them.
        if (addedNotifyForSound) {
            if (whoNeedSparkSoundArray.Count > 0) {
                PlaySparkleSound();
            }
            else {
                StopSparkleSound();
            }

            whoNeedSparkSoundArray.Clear();
        }    
    }
    
    protected override void OnDestroy() {
        base.OnDestroy();
        if (addedNotifyForSound) whoSounding = null;
        NotificationCenter.getI.removeCallback(Constants.STOP_LOOPED_SOUND_NOTIFY, StopLoopedSound);
    }
}
