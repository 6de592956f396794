// Stand-in for the game engine's bridge to the phone's Java classes (AndroidJavaClass, AndroidJavaObject)
// and for its analytics service. The bridge answers the few calls the scripts of src/ make as a phone
// without Google Play services would; any other call throws. Analytics events are recorded for the
// host (Player.Analytics). Written from what the scripts of src/ call. Not the engine's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>A Java object on the phone; static members are asked of an AndroidJavaClass.</summary>
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>GoogleApiAvailability's answer when Google Play services are missing.</summary>
		const int ServiceMissing = 1;
		readonly string className;
		readonly bool isClass;

		internal AndroidJavaObject(string className, bool isClass)
		{
			this.className = className;
			this.isClass = isClass;
		}

		public T Call<T>(string methodName, params object[] args) => (T)Answer(methodName, false);
		public T CallStatic<T>(string methodName, params object[] args) => (T)Answer(methodName, true);
		public T GetStatic<T>(string fieldName) => (T)Answer(fieldName, true);
		public void Dispose() { }

		object Answer(string member, bool isStatic)
		{
			if (isStatic != isClass) throw new AndroidJavaException((isStatic ? "static " : "instance ") + member + " asked of " + className + (isClass ? " as a class" : " as an object"));
			switch (className + (isStatic ? "::" : ".") + member)
			{
				case "com.google.android.gms.common.GoogleApiAvailability::getInstance":
				case "java.util.Locale::getDefault":
					return new AndroidJavaObject(className, false);
				case "com.unity3d.player.UnityPlayer::currentActivity":
					return new AndroidJavaObject("android.app.Activity", false);
				case "com.google.android.gms.common.GoogleApiAvailability.isGooglePlayServicesAvailable":
					return ServiceMissing;
				case "java.util.Locale.getISO3Language":
					// As Java, an empty code for a locale without a language (the invariant culture).
					CultureInfo culture = CultureInfo.CurrentCulture;
					return culture.Name == "" ? "" : culture.ThreeLetterISOLanguageName;
				default:
					throw new AndroidJavaException(className + (isStatic ? "::" : ".") + member + " is not available in the stand-in");
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>Records "name key=value, key=value" in Player.Analytics.</summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Player.analytics.Add(data == "" ? customEventName : customEventName + " " + data);
			return AnalyticsResult.Ok;
		}
	}
}
