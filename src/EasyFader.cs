/*
 * Draws a full-screen texture tinted with a chosen color whose alpha moves toward 1 or 0 over a
 * duration, then runs optional callbacks once the end is reached. Every static FadeOut/FadeIn
 * overload first creates the single persistent fader if none exists, with StartFadeIn chosen so
 * that Awake picks the starting alpha, and then calls FadeInOut. FadeInOut writes the fade
 * settings into the shared instance. OnGUI then advances alpha, fires the callbacks and draws the
 * overlay on every GUI event. When ignoreTimeDelta is set, Update supplies a real-time frame delta
 * in place of Time.deltaTime.
 */
using UnityEngine;

public class EasyFader : MonoBehaviour
{		
	public delegate void Callback();    
    public delegate void CallbackObj(object obj);
    /// <summary>
    /// The argument handed to FunctionObj when a fade ends; FadeInOut sets it to the CallbackObj
    /// delegate itself.
    /// </summary>
    object objCallback;

    /// <summary>
    /// The texture actually drawn: either the caller's texture or the cached white texture held in
    /// the texture field.
    /// </summary>
    Texture uitexture;
    Color uicolor;
    float duration;
    /// <summary>
    /// Current overlay opacity, clamped to 0..1 after every step; a fade ends when it reaches
    /// either end.
    /// </summary>
    float alpha;
    /// <summary>
    /// +1 from the FadeIn overloads (alpha rises) and -1 from the FadeOut overloads (alpha falls);
    /// it multiplies every alpha step.
    /// </summary>
    int fadeDir = 1;
    /// <summary>
    /// Only used while ignoreTimeDelta is set: RealTime is the last realtimeSinceStartup reading
    /// and TimeDelta the clamped gap since the previous one.
    /// </summary>
    float TimeDelta;
    float RealTime;
    /// <summary>
    /// True while alpha is still moving; the overlay keeps being drawn after this turns false.
    /// </summary>
    bool Started;
    Callback Function;    
    CallbackObj FunctionObj;
    /// <summary>
    /// Lazily created white texture, reused by every fade that passes no texture of its own.
    /// </summary>
    Texture texture;
    bool ignoreTimeDelta;

    /// <summary>
    /// Read only by Awake of a newly created fader, so every overload sets it just before
    /// CreateFader.
    /// </summary>
    static bool StartFadeIn;
    /// <summary>
    /// The one fader that all static calls write into; Unity's null comparison also treats a
    /// destroyed fader as missing, which leads to a new one being created.
    /// </summary>
    static EasyFader instance;

    /// <summary>
    /// AddComponent in CreateFader runs this synchronously, so instance is already set when the
    /// calling overload goes on to FadeInOut.
    /// </summary>
    void Awake() {    	
    	instance = this;    	
    	// A new fader starts just inside the range: nearly transparent before a FadeIn and nearly
    	// opaque before a FadeOut. The first fade therefore runs from the proper end even when
    	// startOver is false.
    	if(StartFadeIn) alpha = 0.001F;
    	else alpha = 0.999F;
        // The fader survives scene loads, so a fade started before a load keeps advancing and
        // drawing in the next scene, and instance stays valid.
        DontDestroyOnLoad(gameObject);
    }
    #region FadeOut
    /// <summary>
    /// Every FadeOut overload follows the same pattern: create the fader if it is missing, then
    /// forward to FadeInOut with direction -1. Parameters that are left out become false for
    /// startOver and ignoreTimeDelta, and null for the callbacks and texture.
    /// </summary>
    public static void FadeOut(Color color, float duration) {
        if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, null, null, false);
    }
    public static void FadeOut(Color color, float duration, bool startOver){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, null, null, false);
    }

    public static void FadeOut(Color color, float duration, Callback callback){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, callback, null, null, false);
    }

    public static void FadeOut(Color color, float duration, bool startOver, Callback callback){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, callback, null, null, false);
    }

    public static void FadeOut(Color color, float duration, CallbackObj callback){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, callback, null, false);
    }
    public static void FadeOut(Color color, float duration, bool startOver, CallbackObj callback){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, callback, null, false);
    }

    public static void FadeOut(Color color, float duration, Texture texture){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, null, texture, false);
    }

    public static void FadeOut(Color color, float duration, bool startOver, Texture texture){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, null, texture, false);
    }

    public static void FadeOut(Color color, float duration, Callback callback, Texture texture){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, callback, null, texture, false);
    }

    public static void FadeOut(Color color, float duration, bool startOver, Callback callback, Texture texture){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, callback, null, texture, false);
    }

    public static void FadeOut(Color color, float duration, CallbackObj callback, Texture texture){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, callback, texture, false);
    }
    public static void FadeOut(Color color, float duration, bool startOver, CallbackObj callback, Texture texture){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, callback, texture, false);
    }

    public static void FadeOut(Color color, float duration, bool startOver, bool ignoreTimeDelta) {
        if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, null, null, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, Callback callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, callback, null, null, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, bool startOver, Callback callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, callback, null, null, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, CallbackObj callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, callback, null, ignoreTimeDelta);
    }
    public static void FadeOut(Color color, float duration, bool startOver, CallbackObj callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, callback, null, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, null, texture, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, bool startOver, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, null, texture, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, Callback callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, callback, null, texture, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, bool startOver, Callback callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, callback, null, texture, ignoreTimeDelta);
    }

    public static void FadeOut(Color color, float duration, CallbackObj callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, false, null, callback, texture, ignoreTimeDelta);
    }
    public static void FadeOut(Color color, float duration, bool startOver, CallbackObj callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = false;
            CreateFader();
        }
        FadeInOut(-1, color, duration, startOver, null, callback, texture, ignoreTimeDelta);
    }
    #endregion

    #region FadeIn
    /// <summary>
    /// Same pattern as the FadeOut overloads, but with direction +1 and StartFadeIn true, so a
    /// freshly created fader starts near alpha 0.
    /// </summary>
    public static void FadeIn(Color color, float duration) {
        if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, null, null, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, null, null, false);
    }

    public static void FadeIn(Color color, float duration, Callback callback){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, callback, null, null, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver, Callback callback){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, callback, null, null, false);
    }

    public static void FadeIn(Color color, float duration, CallbackObj callback){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, callback, null, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver, CallbackObj callback){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, callback, null, false);
    }
    public static void FadeIn(Color color, float duration, Texture texture){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, null, texture, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver, Texture texture){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, null, texture, false);
    }
    public static void FadeIn(Color color, float duration, Callback callback, Texture texture){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, callback, null, texture, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver, Callback callback, Texture texture){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, callback, null, texture, false);
    }
    public static void FadeIn(Color color, float duration, CallbackObj callback, Texture texture){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, callback, texture, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver, CallbackObj callback, Texture texture){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, callback, texture, false);
    }
    public static void FadeIn(Color color, float duration, bool startOver, bool ignoreTimeDelta) {
        if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, null, null, ignoreTimeDelta);
    }

    public static void FadeIn(Color color, float duration, Callback callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, callback, null, null, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, bool startOver, Callback callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, callback, null, null, ignoreTimeDelta);
    }

    public static void FadeIn(Color color, float duration, CallbackObj callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, callback, null, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, bool startOver, CallbackObj callback, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, callback, null, ignoreTimeDelta);
    }

    public static void FadeIn(Color color, float duration, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, null, texture, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, bool startOver, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, null, texture, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, Callback callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, callback, null, texture, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, bool startOver, Callback callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, callback, null, texture, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, CallbackObj callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, false, null, callback, texture, ignoreTimeDelta);
    }
    public static void FadeIn(Color color, float duration, bool startOver, CallbackObj callback, Texture texture, bool ignoreTimeDelta){
         if (instance == null) {
            StartFadeIn = true;
            CreateFader();
        }
        FadeInOut(1, color, duration, startOver, null, callback, texture, ignoreTimeDelta);
    }
    #endregion

    /// <summary>
    /// Requires instance to be set, which every public overload ensures first. A call made during a
    /// running fade retargets it: without startOver, alpha continues from its current value, so
    /// reversing direction turns the fade around partway.
    /// </summary>
    static void FadeInOut(int fadeDirection, Color color, float duration, bool startOver, 
    	Callback callback, CallbackObj callbackObj, Texture texture, bool ignoreTimeDelta){
    	
        instance.uicolor = color;
        instance.duration = duration;
        instance.fadeDir = fadeDirection;
        instance.ignoreTimeDelta = ignoreTimeDelta;

        // Stamps the current real time and zeroes TimeDelta, so the first Update measures from
        // this call rather than from an older reading.
        if (ignoreTimeDelta) {
            var realtime = Time.realtimeSinceStartup;
            instance.TimeDelta = 0f;
            instance.RealTime = realtime;
        }
        if (texture != null) {
            instance.uitexture = texture;
        }
        else {
        	// Without a caller texture, the white pixel is tinted by uicolor through GUI.color; it
        	// is built once and cached.
        	if (instance.texture == null) instance.texture = CreateTexture();
        	instance.uitexture = instance.texture;
        }
        instance.Started = true;
        // startOver jumps alpha to the starting end, 1 for a fade toward 0 and 0 for a fade toward
        // 1, instead of continuing from the current value.
        if(startOver){
        	if(fadeDirection == -1) instance.alpha = 1;
        	else instance.alpha = 0;
        }
        // Callbacks are only replaced when a new one is given, so a callback stored by an earlier
        // fade that has not yet finished stays pending and fires when this fade ends.
        if(callback != null){
            instance.Function = callback;
        }
        if (callbackObj != null)
        {
            instance.FunctionObj = callbackObj;
            instance.objCallback = callbackObj;
        }
    }

    /// <summary>
    /// Each GUI event adds 0.5/duration times the frame delta times fadeDir to alpha. Unity raises
    /// several GUI events per frame, at least a layout and a repaint. Example: with duration 2, a
    /// delta of 0.02 and two events per frame, each call adds 0.005, a frame adds 0.01, and 0→1
    /// takes 100 frames, or 2 s. A duration of 0 with a positive delta jumps straight to an end.
    /// </summary>
    void OnGUI() {
        if (Started) {     
        	alpha += 0.5f / duration * (ignoreTimeDelta ? TimeDelta : Time.deltaTime) * fadeDir;
        	alpha = Mathf.Clamp01(alpha); 
        	// Reaching either end stops the fade and switches off real-time measuring in Update.
        	if(alpha >= 1 || alpha <= 0){
        		Started = false;
                ignoreTimeDelta = false;
                // Each callback is cleared after it runs so that it fires once. The no-argument
                // callback runs before the object callback.
                if(Function != null){
                    Function();
                    Function = null;
                }
                    if (FunctionObj != null) 
                    {
                        FunctionObj(instance.objCallback);
                        FunctionObj = null;
                    }
        	}
        }
        // This draws on every GUI event at the current alpha, also after the fade has ended. A
        // finished rise therefore leaves an opaque full-screen overlay, and a finished fall leaves
        // a transparent one.
        if(alpha < 1 || alpha >= 0){
        	uicolor.a = alpha;
        	GUI.color = uicolor;
        	GUI.DrawTexture(new Rect(0,0, Screen.width, Screen.height), uitexture);
        }
    }

    /// <summary>
    /// realtimeSinceStartup is used because Time.deltaTime is scaled by Time.timeScale and is zero
    /// while paused, so ignoreTimeDelta lets fades run during a pause.
    /// </summary>
    void Update() {
        if (ignoreTimeDelta) {
            var realtime = Time.realtimeSinceStartup;
            // The gap is capped at 1 second, so a long stall such as a scene load advances alpha
            // by at most one second's worth in a single frame.
            TimeDelta = Mathf.Clamp01(realtime - RealTime);
            RealTime = realtime;
        }
    }

    /// <summary>
    /// A single white pixel that DrawTexture stretches over the whole screen; Apply uploads the
    /// pixel changes so that they show up when the texture is drawn.
    /// </summary>
    static Texture2D CreateTexture(){
    	Texture2D whiteTexture = new Texture2D(1,1);
        whiteTexture.SetPixel(0,0, Color.white);
        whiteTexture.SetPixel(1,0, Color.white);
        whiteTexture.SetPixel(0,1, Color.white);
        whiteTexture.SetPixel(1,1, Color.white);
        whiteTexture.Apply();
        return whiteTexture;
    }

    /// <summary>
    /// AddComponent triggers Awake, which registers the new component as instance and makes it
    /// persistent.
    /// </summary>
    static void CreateFader() {
        GameObject go = new GameObject("EasyFader");
        go.AddComponent<EasyFader>();
    }

  
}
