// Stands in for Google Play Games for Unity: configuration, the platform, a saved-games file and bare named types.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public enum CommonStatusCodes { }
    public class PlayerStats { }
}

namespace GooglePlayGames.OurUtils
{
    public static class Misc { }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public SavedGameStore SavedGame = new SavedGameStore();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config) { instance = new PlayGamesPlatform(); }

        public static void Activate() { Social.Active = Instance; }
    }

    /// <summary>
    /// Saved games: one string per save name, kept in FileName under Application.persistentDataPath
    /// (a host copies that file to give a second device the same cloud).
    /// </summary>
    public class SavedGameStore
    {
        public const string FileName = "savedgames.json";

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        /// <summary>The save's string, empty when there is none.</summary>
        public string Read(string name)
        {
            string data;
            return Load().TryGetValue(name, out data) ? data : string.Empty;
        }

        public void Write(string name, string data)
        {
            Dictionary<string, string> saves = Load();
            saves[name] = data;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saves));
        }
    }
}
