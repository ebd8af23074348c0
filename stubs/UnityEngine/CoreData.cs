// Stands in for UnityEngine.PlayerPrefs, JsonUtility, Resources, TextAsset and UnityEngine.SceneManagement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>Kept in playerprefs.txt under Application.persistentDataPath, written by Save.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> data;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		static Dictionary<string, string> Data => data ??= File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void SetInt(string key, int value) => Data[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
		public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
		public static void SetString(string key, string value) => Data[key] = "s" + value;
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		public static void DeleteAll() => Data.Clear();
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}
	}

	/// <summary>Public fields of plain classes, arrays and lists.</summary>
	public static class JsonUtility
	{
		/// <summary>
		/// Any class's public fields are read and written, nested ones too; Unity's JsonUtility
		/// handles a nested class only when it is marked Serializable.
		/// </summary>
		static FieldInfo[] Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))).ToArray();

		public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T));

		static object Read(JsonNode n, Type t)
		{
			if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			// A top-level array parses here; Unity's FromJson needs an object at the top.
			if (t.IsArray || typeof(IList).IsAssignableFrom(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = n.AsArray().Select(e => Read(e, et)).ToArray();
				var list = t.IsArray ? Array.CreateInstance(et, items.Length) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Length; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
				return list;
			}
			if (n is JsonValue) return JsonSerializer.Deserialize(n, t);
			var obj = Activator.CreateInstance(t, true);
			foreach (var f in Fields(t))
				if (n.AsObject().TryGetPropertyValue(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType));
			return obj;
		}

		public static string ToJson(object obj, bool prettyPrint = false) =>
			Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

		static JsonNode Write(object v, Type t)
		{
			if (v == null) return t == typeof(string) ? JsonValue.Create("") : typeof(IList).IsAssignableFrom(t) ? new JsonArray() : null;
			if (v is string || t.IsPrimitive || t.IsEnum) return JsonSerializer.SerializeToNode(v, t);
			if (v is IList list)
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var a = new JsonArray();
				foreach (var e in list) a.Add(Write(e, et));
				return a;
			}
			var o = new JsonObject();
			foreach (var f in Fields(t)) o[f.Name] = Write(f.GetValue(v), f.FieldType);
			return o;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text = "") { this.text = text; }
		public string text { get; }
	}

	/// <summary>What the host registered first, else files under Host.ProjectFolder/Assets/Resources.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, List<Object>> registry = new Dictionary<string, List<Object>>();

		/// <summary>Host: puts a prefab or asset in memory under its Resources path.</summary>
		public static void Register(string path, Object asset)
		{
			if (!registry.TryGetValue(path, out var list)) registry[path] = list = new List<Object>();
			list.Add(asset);
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			var found = registry.TryGetValue(path, out var list) ? list.FirstOrDefault(systemTypeInstance.IsInstanceOfType) : null;
			if (found == null && (found = FromFile(path, systemTypeInstance)) != null) Register(path, found);
			return found;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		static Object FromFile(string path, Type type)
		{
			var full = Path.Combine(Host.ProjectFolder, "Assets", "Resources", path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				var n = Path.GetFileNameWithoutExtension(f);
				var ext = Path.GetExtension(f).ToLowerInvariant();
				if (n != Path.GetFileName(full)) continue;
				Object o = ext is ".json" or ".xml" or ".txt" ? new TextAsset(File.ReadAllText(f))
					: ext is ".wav" or ".ogg" or ".mp3" ? new AudioClip { length = WavLength(f) }
					: ext is ".png" or ".jpg" ? new Sprite() : null;
				if (o != null && type.IsInstanceOfType(o)) { o.name = n; return o; }
			}
			return null;
		}

		static float WavLength(string file)
		{
			var b = File.ReadAllBytes(file);
			if (b.Length < 36 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 1f;
			int bytesPerSecond = BitConverter.ToInt32(b, 28);
			for (int i = 12; i + 8 <= b.Length && bytesPerSecond > 0; i += 8 + Math.Max(0, BitConverter.ToInt32(b, i + 4)))
				if (Encoding.ASCII.GetString(b, i, 4) == "data") return BitConverter.ToInt32(b, i + 4) / (float)bytesPerSecond;
			return 1f;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string active = "", pending;

		public static Scene GetActiveScene() => new Scene { name = active };
		public static void LoadScene(string sceneName) => pending = sceneName;

		internal static void Flush()
		{
			if (pending == null) return;
			var name = pending;
			pending = null;
			foreach (var go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.keep && !go.asset) Object.DestroyImmediate(go);
			// Builds nothing for the new scene; only the name changes and SceneLoaded handlers
			// run, where Unity loads the scene's contents.
			active = name;
			Time.timeSinceLevelLoad = 0f;
			Host.RaiseSceneLoaded(name);
		}
	}
}
