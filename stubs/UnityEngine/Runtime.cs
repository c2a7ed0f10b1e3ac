// Stand-in for the Unity engine's runtime services: Time, Screen, Input (fed by the host),
// PlayerPrefs (kept in a file under persistentDataPath), Application, Resources, Debug and Camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		internal static float levelStart;
		public static float timeSinceLevelLoad => time - levelStart;

		internal static void Reset() { time = deltaTime = realtimeSinceStartup = levelStart = 0; timeScale = 1; frameCount = 0; AudioSettings.dspTime = 0; }
		internal static void Advance()
		{
			frameCount++;
			// Each frame lasts exactly one sixtieth of a second times timeScale, unlike Unity,
			// where deltaTime follows the real time the frame took.
			deltaTime = timeScale / 60f;
			time += deltaTime;
			realtimeSinceStartup += 1 / 60f;
			AudioSettings.dspTime += 1 / 60.0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed sizes, unlike Unity, where these report the real screen.
		/// </summary>
		public static int width = 720, height = 1280;
		public static float dpi = 320;
	}

	public enum KeyCode { None, R }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static Vector3 mousePosition;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
		static bool mouseHeld, mouseDown;
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

		/// <summary>Host: one finger (and the left mouse button) at a screen point for the next frame.</summary>
		public static void SetPointer(Vector2 screen, TouchPhase phase)
		{
			touches = new[] { new Touch { position = screen, phase = phase } };
			mousePosition = screen;
			mouseDown = phase == TouchPhase.Began;
			mouseHeld = phase != TouchPhase.Ended;
		}
		/// <summary>Host: a key released during the next frame.</summary>
		public static void ReleaseKey(KeyCode key) => keysUp.Add(key);

		internal static void EndFrame()
		{
			if (touches.Length > 0 && touches[0].phase == TouchPhase.Ended) touches = new Touch[0];
			mouseDown = false;
			keysUp.Clear();
		}
		internal static void Clear() { touches = new Touch[0]; mouseHeld = mouseDown = false; keysUp.Clear(); deviceOrientation = DeviceOrientation.Portrait; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
				: new Dictionary<string, JsonElement>();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void SetInt(string key, int value) => values[key] = JsonSerializer.SerializeToElement(value);
		public static void SetString(string key, string value) => values[key] = JsonSerializer.SerializeToElement(value);
		public static int GetInt(string key, int defaultValue = 0) =>
			values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") =>
			values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
	}

	public static class Application
	{
		public static string persistentDataPath = Path.GetTempPath();
		public static string dataPath = AppContext.BaseDirectory;
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate;

		public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadLater(name);
		/// <summary>
		/// Only prints the link, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			if (Engine.assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
			string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
			if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
		public static void LogException(Exception ex) => Console.Error.WriteLine(ex);
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Color backgroundColor;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>
		/// Always treats the camera as orthographic, unlike Unity, which projects by the field of
		/// view for a perspective camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			float aspect = Screen.width / (float)Screen.height;
			return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 v) => ViewportToWorldPoint(new Vector3(v.x / Screen.width, v.y / Screen.height, v.z));
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			float aspect = Screen.width / (float)Screen.height;
			return new Vector3(((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((w.y - p.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - p.z);
		}
	}

	public static class WWW
	{
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => System.Net.WebUtility.UrlDecode(s);
	}
}
