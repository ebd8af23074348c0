// Stands in for the Unity player loop: the host-only Host class that advances frames, plus Time, Input, Touch, KeyCode and TouchPhase.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public static string ProjectFolder = Environment.CurrentDirectory;
		public static event Action<string> SceneLoaded;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitCalled;
		/// <summary>Exceptions thrown by scripts inside messages, coroutines and invokes (logged and swallowed, as Unity does).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static void Fail(Exception e) { Exceptions.Add(e); Debug.LogError(e); }
		internal static void RaiseSceneLoaded(string name) => SceneLoaded?.Invoke(name);

		public static void Step(float dt)
		{
			Time.Advance(dt);
			Input.NextFrame();
			MonoBehaviour.RunStarts();
			if (Time.timeScale > 0f)
			{
				MonoBehaviour.Broadcast("FixedUpdate");
				MonoBehaviour.RunCoroutines(1);
			}
			MonoBehaviour.Broadcast("Update");
			MonoBehaviour.RunCoroutines(0);
			MonoBehaviour.RunInvokes();
			MonoBehaviour.Broadcast("LateUpdate");
			MonoBehaviour.Broadcast("OnGUI");
			MonoBehaviour.RunCoroutines(2);
			Object.FlushDestroys();
			SceneManager.Flush();
		}

		public static void Reset(string persistentDataPath)
		{
			foreach (var go in GameObject.all)
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			GameObject.all.Clear();
			MonoBehaviour.behaviours.Clear();
			Object.pendingDestroy.Clear();
			Resources.registry.Clear();
			SceneManager.active = "";
			SceneManager.pending = null;
			Time.Advance(0f, true);
			Input.Reset();
			PlayerPrefs.data = null;
			Application.persistentDataPath = persistentDataPath;
			OpenedUrls.Clear();
			QuitCalled = false;
			Exceptions.Clear();
		}

		/// <summary>A prefab: an object outside the scene that never runs and survives scene loads. Parent its children before adding their components.</summary>
		public static GameObject NewPrefab(string name) => new GameObject(name) { asset = true };

		public static void SetActiveScene(string name) => SceneManager.active = name;

		public static void SendApplicationPause(bool paused) => MonoBehaviour.Broadcast("OnApplicationPause", paused, false);
	}

	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt, bool reset = false)
		{
			if (reset) { timeScale = 1f; time = unscaledTime = timeSinceLevelLoad = 0f; frameCount = 0; dt = 0f; }
			else frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			timeSinceLevelLoad += deltaTime;
		}
	}

	public static class Input
	{
		static bool held, wasHeld, nextHeld;
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
		static Touch[] nextTouches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && wasHeld && !held;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		/// <summary>Host: the mouse position now, and whether the left button is held from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool held) { mousePosition = position; nextHeld = held; }
		/// <summary>Host: the key goes down in the next frame only.</summary>
		public static void PressKey(KeyCode key) => nextKeys.Add(key);
		/// <summary>Host: the touches of the next frame only.</summary>
		public static void SetTouches(params Touch[] touches) => nextTouches = touches;

		internal static void NextFrame()
		{
			wasHeld = held;
			held = nextHeld;
			keys = nextKeys;
			nextKeys = new HashSet<KeyCode>();
			touches = nextTouches;
			nextTouches = new Touch[0];
		}

		internal static void Reset()
		{
			held = wasHeld = nextHeld = false;
			keys.Clear();
			nextKeys.Clear();
			touches = nextTouches = new Touch[0];
			mousePosition = default;
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27, Space = 32 }
}
