// Stands in for UnityEngine.Application, Screen, SystemInfo, Debug, Camera, RuntimePlatform, SystemLanguage and the inspector attributes.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Settable here and Android unless set; Unity's is read-only and gives the platform the
		/// game runs on.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string version => "1.0";
		public static string companyName => "DefaultCompany";
		public static string cloudProjectId => "";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "persistent");
		/// <summary>
		/// Only records and logs the URL, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit() { Host.QuitCalled = true; Debug.Log("Application.Quit"); }
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage { English = 10 }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class SystemInfo
	{
		public static int maxTextureSize { get; set; } = 8192;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	/// <summary>An orthographic camera: orthographicSize world units from the screen's centre to its top edge.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				var cam = GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
				// With no active, enabled camera tagged MainCamera, this stub makes a new one,
				// where Unity returns null.
				return cam ?? new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = orthographicSize * 2f / Screen.height;
			var o = transform.position;
			return new Vector3(o.x + (p.x - Screen.width / 2f) * k, o.y + (p.y - Screen.height / 2f) * k, o.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			float k = orthographicSize * 2f / Screen.height;
			var o = transform.position;
			return new Vector3((w.x - o.x) / k + Screen.width / 2f, (w.y - o.y) / k + Screen.height / 2f, w.z - o.z);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute
	{
		public int order { get; set; }
	}

	public sealed class HeaderAttribute : PropertyAttribute
	{
		public HeaderAttribute(string header) { }
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute(float height) { }
	}
}
