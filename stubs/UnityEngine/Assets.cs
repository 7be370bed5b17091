// Stand-in for the Unity engine: assets (clips, textures, sprites, materials), Resources, Application, Input, Screen, Time and Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Mesh : Object
	{
	}

	// States of an Animator: the first added is the default; a state is entered when its bool is true.
	public class RuntimeAnimatorController : Object
	{
		internal class State
		{
			public string mName;
			public AnimationClip mClip;
			public string mBool;
		}

		internal List<State> mStates = new List<State>();

		public void AddState(string fullName, AnimationClip clip, string boolParameter)
		{
			mStates.Add(new State { mName = fullName, mClip = clip, mBool = boolParameter });
		}
	}

	public class Texture : Object
	{
		internal int mWidth;
		internal int mHeight;

		public int width { get { return mWidth; } }
		public int height { get { return mHeight; } }
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture2D : Texture
	{
		private Color[] mPixels;

		public Texture2D(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mPixels = new Color[width * height];
		}

		/// <summary>
		/// Format and mip chain are ignored, and the texture always holds one plain Color per
		/// pixel.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

		public Color[] GetPixels() { return (Color[])mPixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != mPixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data");
			Array.Copy(colors, mPixels, colors.Length);
		}

		// Nothing to upload: the pixels are kept as they are.
		public void Apply() { }

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.mPixels = (Color[])mPixels.Clone();
			return t;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot is dropped, while Unity keeps it as the sprite's pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	// No shaders are compiled here: a shader is its name.
	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		private Dictionary<string, object> mProperties = new Dictionary<string, object>();

		public Material() { }
		/// <summary>
		/// The shader is ignored, whereas in Unity it becomes the material's shader.
		/// </summary>
		public Material(Shader shader) { }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get; set; }

		/// <summary>
		/// _Color and _MainTex always count as present whatever the shader, while in Unity the
		/// answer depends on the shader's own properties.
		/// </summary>
		public bool HasProperty(string name) { return mProperties.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public Texture GetTexture(string name) { object v; return mProperties.TryGetValue(name, out v) ? v as Texture : null; }
		public void SetTexture(string name, Texture value) { mProperties[name] = value; }

		public Color GetColor(string name)
		{
			object v;
			if (mProperties.TryGetValue(name, out v) && v is Color) return (Color)v;
			return name == "_Color" ? Color.white : Color.clear;
		}

		public void SetColor(string name, Color value) { mProperties[name] = value; }

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.mProperties = new Dictionary<string, object>(mProperties);
			return m;
		}
	}

	public class AsyncOperation
	{
	}

	// Returns what the host added under a path (Engine.AddResource) when the type fits.
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			return Engine.sResources.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o) && o != null ? o : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		// Assets stay available: a later Load gets them again, as Unity reloads them.
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static bool isPlaying { get { return true; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		// No browser here: the URL is printed and logged.
		public static void OpenURL(string url) { Debug.Write("OpenURL: " + url); }
	}

	public enum KeyCode
	{
		Escape = 27, E = 101, Q = 113, W = 119
	}

	public static class Input
	{
		// True during the frame after Engine.PressKey.
		public static bool GetKeyDown(KeyCode key) { return Engine.sKeysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
	}

	public static class Time
	{
		/// <summary>
		/// Time is the frame count times deltaTime, so it moves in fixed steps: frame 30 with a
		/// deltaTime of 0.02 reads 0.6 s, where Unity's frame times vary.
		/// </summary>
		public static float time { get { return (float)(Engine.sFrame * (double)Engine.FrameTime); } }
		public static float deltaTime { get { return Engine.FrameTime; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(Text(message)); }
		public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
		public static void LogError(object message) { Write("Error: " + Text(message)); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		internal static void Write(string line)
		{
			Engine.Logs.Add(line);
			Console.WriteLine(line);
		}
	}

	public enum FontStyle { Normal, Bold }
}
