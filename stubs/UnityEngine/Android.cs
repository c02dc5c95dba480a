// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): the phone knows the Unity activity and the push plug-in only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject
	{
		internal const string UnityPlayer = "com.unity3d.player.UnityPlayer", Push = "com.telletor.gcm.MainActivity";
		static readonly Dictionary<string, object> pushStatics = new Dictionary<string, object>();
		readonly string className;

		internal AndroidJavaObject(string className) { this.className = className; }

		AndroidJavaException NoSuch(string member)
		{
			return new AndroidJavaException("java.lang.NoSuchMethodError: no method or field " + member + " in " + className);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (className == UnityPlayer && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw NoSuch(fieldName);
		}

		public void SetStatic<T>(string fieldName, T value)
		{
			if (className != Push || (fieldName != "gameObjectName" && fieldName != "SENDER_ID")) throw NoSuch(fieldName);
			pushStatics[fieldName] = value;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			if (className != Push) throw NoSuch(methodName);
			switch (methodName) {
				case "AskForPushNotifications":
					string token = Guid.NewGuid().ToString();
					Engine.NextFrame(() => Answer("OnRegistered", token));
					break;
				case "checkForPushNotificationExtras":
					Engine.NextFrame(() => { if (Phone.pending != null) Answer("GotNotificationData", Phone.pending); });
					break;
				case "clearAllNotifications":
					Phone.pending = null;
					break;
				default:
					throw NoSuch(methodName);
			}
		}

		static void Answer(string method, string arg)
		{
			object name;
			GameObject go = pushStatics.TryGetValue("gameObjectName", out name) ? GameObject.Find((string)name) : null;
			if (go != null) go.SendMessage(method, arg);
		}

		/// <summary>
		/// Every instance call throws here, even a call to a method that the Java class does have.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) { throw NoSuch(methodName); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
			if (className != UnityPlayer && className != Push) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}
	}
}
