// Stand-in for the Unity engine's renderer and audio sides: components keep their values and draw
// or play nothing; AudioSource tells isPlaying from dspTime; Texture2D encodes a valid blank PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { }
		/// <summary>
		/// Copies only the name and color, so values given to SetFloat are not carried over, unlike
		/// Unity, where the copy keeps all shader properties.
		/// </summary>
		public Material(Material source) { name = source.name; color = source.color; }
		public void SetFloat(string property, float value) => floats[property] = value;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool ownMaterial;
		// As in Unity, the first read makes this renderer's own copy of the shared material.
		public Material material
		{
			get
			{
				if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer { }
	public class Sprite : Object { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Font : Object { }
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public class GUIText : Behaviour
	{
		public string text;
		public Vector2 pixelOffset;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Material material = new Material();
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];
		public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
		public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = (int[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
		public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])value.Clone(); }
		public int vertexCount => _vertices.Length;
		/// <summary>
		/// Empty in this stub, unlike Unity, which computes vertex normals.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			// Returns the shared mesh itself, unlike Unity, whose first read makes a copy for this
			// filter, so changes here reach every user of the shared mesh.
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set => sharedMesh = value;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPaused { get; private set; }
		public void Play() => isPaused = false;
		public void Pause() => isPaused = true;
		/// <summary>
		/// Empty in this stub, unlike Unity, which emits particles.
		/// </summary>
		public void Emit(int count) { }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
	}

	public enum TextureFormat { RGB24, ARGB32 }

	public class Texture2D : Object
	{
		public int width { get; }
		public int height { get; }
		/// <summary>
		/// The format and mipmap arguments are ignored, so the PNG always has three channels.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipmap = false) { this.width = width; this.height = height; }
		/// <summary>
		/// Empty in this stub, unlike Unity, which copies screen pixels, so the texture stays
		/// blank.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A PNG of the texture's (blank, black) RGB pixels.
		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new MemoryStream();
			WriteInt(header, width); WriteInt(header, height);
			header.Write(new byte[] { 8, 2, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			var data = new MemoryStream();
			using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) z.Write(row);
			}
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(Stream s, int v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}

	public static class AudioSettings
	{
		public static double dspTime { get; internal set; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = lengthSamples / (float)frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public float pitch = 1;
		[NonSerialized] double start, end = double.MinValue;

		public bool isPlaying => clip != null && AudioSettings.dspTime >= start && AudioSettings.dspTime < end;
		public void Play() => PlayScheduled(AudioSettings.dspTime);
		public void PlayDelayed(float delay) => PlayScheduled(AudioSettings.dspTime + delay);
		public void PlayScheduled(double time)
		{
			start = time;
			// Playback length ignores pitch, unlike Unity, where pitch changes playback speed and
			// duration.
			end = clip == null ? double.MinValue : time + clip.length;
		}
		public void Stop() => end = double.MinValue;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object { }

	public class AudioMixer : Object
	{
		public AudioMixerSnapshot[] snapshots;
		public float[] weights;
		/// <summary>
		/// The weights take effect at once and timeToReach is ignored, unlike Unity, which blends
		/// over that time.
		/// </summary>
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			this.snapshots = snapshots;
			this.weights = (float[])weights.Clone();
		}
	}
}
