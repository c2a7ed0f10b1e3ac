// Stand-in for Unity's Java bridge on the phone: enough of android.content.Intent, android.net.Uri
// and the current activity for the game's share calls. startActivity prints the intent it gets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public readonly string className;
		public readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>
		/// The constructor's arguments are ignored, unlike Unity, which passes them to the Java
		/// constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		/// <summary>
		/// Unity calls any Java method and returns its result. This stub only records setAction,
		/// setType and putExtra into values and returns itself; any other method throws.
		/// </summary>
		public T Call<T>(string method, params object[] args)
		{
			switch (method)
			{
				case "setAction": values["action"] = args[0]; break;
				case "setType": values["type"] = args[0]; break;
				case "putExtra": values[(string)args[0]] = args[1]; break;
				default: throw new NotSupportedException(className + "." + method);
			}
			return (T)(object)this;
		}

		public void Call(string method, params object[] args)
		{
			if (method != "startActivity") throw new NotSupportedException(className + "." + method);
			var chooser = (AndroidJavaObject)args[0];
			var intent = (AndroidJavaObject)chooser.values["intent"];
			Console.WriteLine("startActivity " + chooser.values["title"] + ": action=" + Get(intent, "action") + " type=" + Get(intent, "type")
				+ " text=" + Get(intent, "android.intent.extra.TEXT") + " stream=" + Get(intent, "android.intent.extra.STREAM"));
		}

		static object Get(AndroidJavaObject o, string key) => o.values.TryGetValue(key, out object v) ? v : "";

		public override string ToString() => values.TryGetValue("uri", out object uri) ? (string)uri : className;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string field)
		{
			switch (className + "." + field)
			{
				case "android.content.Intent.ACTION_SEND": return (T)(object)"android.intent.action.SEND";
				case "android.content.Intent.EXTRA_TEXT": return (T)(object)"android.intent.extra.TEXT";
				case "android.content.Intent.EXTRA_STREAM": return (T)(object)"android.intent.extra.STREAM";
				case "com.unity3d.player.UnityPlayer.currentActivity": return (T)(object)new AndroidJavaObject("android.app.Activity");
			}
			throw new NotSupportedException(className + "." + field);
		}

		public T CallStatic<T>(string method, params object[] args)
		{
			var result = new AndroidJavaObject(className);
			switch (className + "." + method)
			{
				case "android.content.Intent.createChooser": result.values["intent"] = args[0]; result.values["title"] = args[1]; break;
				case "android.net.Uri.parse": result.values["uri"] = args[0]; break;
				default: throw new NotSupportedException(className + "." + method);
			}
			return (T)(object)result;
		}
	}
}
