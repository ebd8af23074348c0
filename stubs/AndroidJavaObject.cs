// Stands in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): static calls on the game's plugin class go to its replacement, JKExtension.
namespace UnityEngine
{
	public class AndroidJavaObject : System.IDisposable
	{
		private string className;

		public AndroidJavaObject(string className) { this.className = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			if (className.EndsWith("jkextension.JKExtension"))
				JKExtension.Call(methodName, args);
		}

		// UnityPlayer.currentActivity and any other static field: a plain object.
		public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(fieldName); }

		// No Java reference is held here, so there is nothing to release.
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
