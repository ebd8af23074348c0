// Stands in for the game's own Android plugin (the …jkextension.JKExtension class): scheduled notifications, the old saves file, the cloud question.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class JKExtension
{
	public record Notification(string Title, string Text, long Seconds, int Id);

	// Host side: the scheduled notifications, and the answer the player gives to the cloud question.
	public static readonly List<Notification> Notifications = new List<Notification>();
	public static bool CloudAnswerOk = true;

	internal static void Call(string method, object[] args)
	{
		switch (method)
		{
			case "SetNotification":
				Notifications.Add(new Notification((string)args[0], (string)args[1], (long)args[2], (int)args[3]));
				break;
			case "ClearNotifys":
				Notifications.Clear();
				break;
			case "GetSavesString":
				string path = Path.Combine(Application.persistentDataPath, (string)args[2]);
				string saves = File.Exists(path) ? File.ReadAllText(path) : "";
				if (saves != "")
					GameObject.Find((string)args[1]).SendMessage((string)args[0], saves);
				else
					GameObject.Find((string)args[1]).SendMessage((string)args[3], "");
				break;
			case "ShowNotifyAboutCloud":
				GameObject.Find((string)args[6]).SendMessage((string)(CloudAnswerOk ? args[4] : args[5]));
				break;
		}
	}
}
