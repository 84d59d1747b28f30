// Stand-in for the Unity engine: assets and media components. The art and sound are missing, so Resources.Load
// gives blank placeholders; textures keep real pixels, audio plays nothing but keeps its state (a clip plays for its
// length in real time unless looping), particle systems keep theirs (playing for their duration in game time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's asset and media classes in memory, where nothing is drawn or heard;
	/// Resources.Load caches what it makes in a dictionary keyed by path and requested type, and
	/// Engine.Reset empties that cache through Clear.
	/// </summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		readonly TextureFormat textureFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			base.width = Math.Max(1, width);
			base.height = Math.Max(1, height);
			textureFormat = format;
			pixels = new Color[base.width * base.height];
		}

		public TextureFormat format => textureFormat;

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < pixels.Length)
				throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array.");
			Array.Copy(colors, pixels, pixels.Length);
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		/// <summary>
		/// This body is empty, so pixels live only in the array; Unity's Apply instead uploads the
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps = true)
		{
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;

		internal Material()
		{
		}

		public Material(Material source)
		{
			mainTexture = source.mainTexture;
			color = source.color;
			name = source.name;
		}
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		// Placeholder clips are one second of silence.
		public float length { get; internal set; } = 1f;
	}

	public class AudioBehaviour : Behaviour
	{
	}

	public sealed class AudioSource : AudioBehaviour
	{
		float volumeValue = 1f;
		double startedAt;
		double pausedAfter = -1;
		bool playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool mute { get; set; }
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }

		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp01(value); }
		}

		double Elapsed => pausedAfter >= 0 ? pausedAfter : Time.realtimeSinceStartup - startedAt;

		public bool isPlaying => playing && pausedAfter < 0 && clip != null && (loop || Elapsed * Math.Abs(pitch) < clip.length);

		public void Play()
		{
			playing = clip != null;
			startedAt = Time.realtimeSinceStartup;
			pausedAfter = -1;
		}

		public void Stop()
		{
			playing = false;
			pausedAfter = -1;
		}

		public void Pause()
		{
			if (isPlaying)
				pausedAfter = Elapsed;
		}

		public void UnPause()
		{
			if (playing && pausedAfter >= 0)
			{
				startedAt = Time.realtimeSinceStartup - pausedAfter;
				pausedAfter = -1;
			}
		}
	}

	public sealed class AudioListener : AudioBehaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		double startedAt;
		bool playing;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;

		public bool isPlaying => playing && (loop || Time.exactTime - startedAt < duration);

		public void Play()
		{
			playing = true;
			startedAt = Time.exactTime;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		// A blank placeholder of the asked type (Texture2D when untyped) named after the path's last part, as Unity
		// names an asset after its file; the same path gives the same object.
		public static Object Load(string path)
		{
			return Load(path, typeof(Texture2D));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null || systemTypeInstance == null)
				return null;
			// A non-null path asked for as Texture2D, Texture, Object, Material, AudioClip or
			// GameObject always yields an asset here, unlike Unity, which gives null when no asset
			// exists at the path.
			if (!loaded.TryGetValue((path, systemTypeInstance), out Object asset) || asset == null)
			{
				string name = path.Substring(path.LastIndexOf('/') + 1);
				asset = systemTypeInstance == typeof(GameObject) ? Engine.CreatePrefab(name) : Placeholder(systemTypeInstance, name);
				loaded[(path, systemTypeInstance)] = asset;
			}
			return asset;
		}

		internal static Object Placeholder(Type type, string name)
		{
			Object asset;
			if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object))
				asset = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			else if (type == typeof(Material))
				asset = new Material();
			else if (type == typeof(AudioClip))
				asset = new AudioClip();
			else
				return null;
			asset.name = name;
			return asset;
		}

		internal static void Clear()
		{
			loaded.Clear();
		}
	}
}
