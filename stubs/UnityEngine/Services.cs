// Stand-in for Unity's runtime services (Time, Debug, Application, PlayerPrefs, Resources, Screen, Input) and state-only assets and components; written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static int frames;
		public static float timeScale = 1f;
		/// <summary>
		/// Time advances only in whole frames at a fixed 60 per second and ignores timeScale,
		/// unlike Unity, where time and deltaTime follow real frame times and deltaTime is scaled
		/// by timeScale.
		/// </summary>
		public static float time { get { return (float)(frames / 60.0); } }
		public static float deltaTime { get { return 1f / 60f; } }
		public static int frameCount { get { return frames; } }
		internal static void Advance() { frames++; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		static void Write(string level, object message)
		{
			Console.Error.WriteLine("[" + level + "] " + (message ?? "Null").ToString().Replace("\r", "").Replace("\n", " "));
		}
	}

	public enum RuntimePlatform { Android }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate = 60;
		public static int loadedLevel { get; internal set; }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelleTor", "TimeSoccerQuiz");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static Dictionary<string, object> Values()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (values != null && loadedFrom == file) return values;
			loadedFrom = file;
			values = new Dictionary<string, object>();
			if (File.Exists(file))
				foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject()) {
					if (p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
					else values[p.Name] = p.Value.GetInt32();
				}
			return values;
		}

		static void Set(string key, object value)
		{
			Values()[key] = value;
			// Each change is written to the file at once, unlike Unity, which keeps changes in
			// memory until PlayerPrefs.Save or quit.
			Save();
		}

		static void Save() { File.WriteAllText(loadedFrom ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values())); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			if (!Values().TryGetValue(key, out v) || v is string) return defaultValue;
			return Convert.ToSingle(v);
		}
		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void DeleteKey(string key)
		{
			if (Values().Remove(key)) Save();
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			// Any file found comes back as a TextAsset, so asking for another type fails the cast,
			// unlike Unity, which gives the asset of the asked type or null.
			return (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) };
		}
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 1136;
	}

	public static class Input
	{
		// No keys on the phone.
		public static bool anyKeyDown { get { return false; } }
	}

	public class Texture2D : Object
	{
		byte[] png;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Reads the size of a PNG; anything else leaves the 8x8 placeholder Unity shows for data that is no image.
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
			// Only PNG data is read here, unlike Unity, whose LoadImage also accepts JPG.
			if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig)) {
				png = null;
				width = height = 8;
				return false;
			}
			png = (byte[])data.Clone();
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			return true;
		}

		public byte[] EncodeToPNG()
		{
			if (png != null) return (byte[])png.Clone();
			MemoryStream raw = new MemoryStream();
			byte[] row = new byte[1 + width * 4];
			for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			PutBigEndian(ihdr, 0, width);
			PutBigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
		static void PutBigEndian(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

		static void Chunk(Stream o, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data)) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			byte[] tail = new byte[4];
			PutBigEndian(tail, 0, (int)~crc);
			o.Write(head);
			o.Write(data);
			o.Write(tail);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		Material _material;
		public Material material
		{
			get { return _material ?? (_material = new Material()); }
			set { _material = value; }
		}
	}

	public class Camera : Behaviour
	{
		public Matrix4x4 projectionMatrix;
		public float aspect = (float)Screen.width / Screen.height;
	}

	public class AudioClip : Object { }

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		/// <summary>
		/// No sound plays here, because Play and PlayOneShot do nothing, unlike Unity.
		/// </summary>
		public void Play() { }
		public void PlayOneShot(AudioClip shot, float volumeScale = 1f) { }
	}
}
