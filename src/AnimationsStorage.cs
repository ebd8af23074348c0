/*
 * Keeps the movie-clip sequences of each actor (read once from the TextAsset
 * Constants.ANIM_FILES_PREFIX + actor name) and the sprites of the loaded HDTextureAndSpritesHolder
 * prefabs by sprite name.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AnimationsStorage {

	/// <summary>
	/// The sequences file: names[i] is the name of sequences[i].
	/// </summary>
	[System.Serializable]
	private class SequencesFile {
		public string[] names;
		public SequenceData[] sequences;
	}

	private static Dictionary<string, Dictionary<string, SequenceData>> animations = new Dictionary<string, Dictionary<string, SequenceData>>();
	private static Dictionary<string, Sprite[]> spritesPrefabs = new Dictionary<string, Sprite[]>();
	private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	public static Dictionary<string, SequenceData> LoadAnimation (string pName) {
		Dictionary<string, SequenceData> sequences;
		if (animations.TryGetValue(pName, out sequences)) {
			return sequences;
		}
		sequences = new Dictionary<string, SequenceData>();
		TextAsset file = Resources.Load<TextAsset>(Constants.ANIM_FILES_PREFIX + pName);
		if (file != null) {
			SequencesFile data = JsonUtility.FromJson<SequencesFile>(file.text);
			for (int i = 0; i < data.names.Length; i++) {
				sequences[data.names[i]] = data.sequences[i];
			}
		}
		animations[pName] = sequences;
		return sequences;
	}

	/// <summary>
	/// Takes the sprites of the prefab's HDTextureAndSpritesHolder. pSkipIfLoaded: callers that come back to a scene pass true, so a holder already loaded is not taken again.
	/// </summary>
	public static void LoadSprites (string pPrefabName, bool pSkipIfLoaded) {
		if (pSkipIfLoaded && IsSpritesPrefabAlreadyLoaded(pPrefabName)) {
			return;
		}
		GameObject prefab = Resources.Load<GameObject>(pPrefabName);
		if (prefab == null) {
			return;
		}
		Sprite[] holderSprites = prefab.GetComponent<HDTextureAndSpritesHolder>().sprites;
		spritesPrefabs[pPrefabName] = holderSprites;
		foreach (Sprite sprite in holderSprites) {
			sprites[sprite.name] = sprite;
		}
	}

	public static bool IsSpritesPrefabAlreadyLoaded (string pPrefabName) {
		return spritesPrefabs.ContainsKey(pPrefabName);
	}

	public static void ClearPrefabsWithPrefixes (params string[] pPrefixes) {
		foreach (string prefabName in new List<string>(spritesPrefabs.Keys)) {
			foreach (string prefix in pPrefixes) {
				if (prefabName.StartsWith(prefix)) {
					foreach (Sprite sprite in spritesPrefabs[prefabName]) {
						Sprite kept;
						if (sprites.TryGetValue(sprite.name, out kept) && kept == sprite) {
							sprites.Remove(sprite.name);
						}
					}
					spritesPrefabs.Remove(prefabName);
					break;
				}
			}
		}
	}

	public static Sprite GetSpriteFromDict (string pName) {
		Sprite sprite;
		sprites.TryGetValue(pName, out sprite);
		return sprite;
	}
}
