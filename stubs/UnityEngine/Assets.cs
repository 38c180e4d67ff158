// Stand-in for UnityEngine's assets and their loading (Resources, AssetBundle, TextAsset, textures, materials, shaders, meshes, clips) and immediate-mode drawing (GL, Graphics, Gizmos): state only, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();

		// Stand-in only: the asset Resources.Load(path) answers. A GameObject becomes a prefab: out of the scene (no lifecycle, not found,
		// kept across scene loads), returned as is for the game to Instantiate; build it inside EngineLoop.Deferred so that it never wakes.
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go)
			{
				EngineLoop.MakePrefab(go);
			}
			s_registered[path] = asset;
		}

		internal static void Clear()
		{
			s_registered.Clear();
			s_loaded.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// Registered assets; else text files under <output>/Resources/ (any extension); else blank art named after the path; else null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (s_registered.TryGetValue(path, out o) && o && systemTypeInstance.IsInstanceOfType(o))
			{
				return o;
			}
			if (s_loaded.TryGetValue((path, systemTypeInstance), out o))
			{
				return o;
			}
			if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
			{
				string file = FindFile(Path.Combine(AppContext.BaseDirectory, "Resources"), path);
				if (file != null)
				{
					o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			}
			else if (Placeholders.IsAsset(systemTypeInstance))
			{
				// An unknown path of these types still yields a blank asset here, whereas Unity's
				// Resources.Load returns null when nothing is at the path.
				o = Placeholders.MakeAsset(systemTypeInstance, path);
			}
			if (o != null)
			{
				s_loaded[(path, systemTypeInstance)] = o;
			}
			return o;
		}

		static string FindFile(string root, string path)
		{
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			if (File.Exists(full))
			{
				return full;
			}
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			Array.Sort(files, StringComparer.Ordinal);
			return files.Length > 0 ? files[0] : null;
		}

		/// <summary>
		/// Unloads nothing and reports finished at once, whereas Unity frees unreferenced assets
		/// over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true, m_progress = 1f }; }
	}

	// A folder or a zip file; an asset's name is its path in the bundle, lower-cased, '/' separated.
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Func<byte[]>> m_assets = new Dictionary<string, Func<byte[]>>();
		ZipArchive m_zip;

		/// <summary>
		/// Reads a plain folder or a zip file, whereas Unity reads only its own built bundle
		/// format.
		/// </summary>
		public static AssetBundle LoadFromFile(string path)
		{
			AssetBundle ab = new AssetBundle { name = Path.GetFileName(path) };
			if (Directory.Exists(path))
			{
				foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
				{
					string file = f;
					ab.m_assets[Path.GetRelativePath(path, f).Replace('\\', '/').ToLowerInvariant()] = () => File.ReadAllBytes(file);
				}
				return ab;
			}
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			try
			{
				ab.m_zip = ZipFile.OpenRead(path);
			}
			catch (InvalidDataException)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + path + "'.");
				return null;
			}
			foreach (ZipArchiveEntry e in ab.m_zip.Entries)
			{
				ZipArchiveEntry entry = e;
				ab.m_assets[e.FullName.Replace('\\', '/').ToLowerInvariant()] = () =>
				{
					using (Stream s = entry.Open())
					using (MemoryStream m = new MemoryStream())
					{
						s.CopyTo(m);
						return m.ToArray();
					}
				};
			}
			return ab;
		}

		// The asset whose name is the request, ends it at a '/' boundary, or is the request without its extension.
		public T LoadAsset<T>(string name) where T : Object
		{
			string n = name.Replace('\\', '/').ToLowerInvariant();
			foreach (KeyValuePair<string, Func<byte[]>> a in m_assets)
			{
				if (a.Key == n || n.EndsWith("/" + a.Key, StringComparison.Ordinal) || Path.GetFileNameWithoutExtension(a.Key) == n)
				{
					if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
					{
						return (T)(Object)new TextAsset(a.Value()) { name = Path.GetFileNameWithoutExtension(a.Key) };
					}
					// A matching name of any other asset type yields a blank asset, not content
					// read from the bundle as Unity would load it.
					return Placeholders.IsAsset(typeof(T)) ? (T)Placeholders.MakeAsset(typeof(T), name) : null;
				}
			}
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_zip?.Dispose();
			m_zip = null;
			m_assets.Clear();
			m_destroyed = true;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_bytes = Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				int bom = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, bom, m_bytes.Length - bom);
			}
		}

		public override string ToString() { return text; }
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		internal Texture()
		{
		}

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;

		internal Texture2D() : this(0, 0)
		{
		}

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					if (x + i < m_width && y + j < m_height)
					{
						m_pixels[(y + j) * m_width + x + i] = colors[j * blockWidth + i];
					}
				}
			}
		}

		// Nothing is rendered: the pixels read are black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color[] black = new Color[(int)source.width * (int)source.height];
			for (int i = 0; i < black.Length; i++)
			{
				black[i] = Color.black;
			}
			SetPixels(destX, destY, (int)source.width, (int)source.height, black);
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		// The pixels as a binary PPM image (not a JPEG).
		public byte[] EncodeToJPG()
		{
			byte[] header = Encoding.ASCII.GetBytes("P6\n" + m_width + " " + m_height + "\n255\n");
			byte[] data = new byte[header.Length + m_pixels.Length * 3];
			header.CopyTo(data, 0);
			for (int i = 0; i < m_pixels.Length; i++)
			{
				Color c = m_pixels[i];
				data[header.Length + i * 3] = (byte)(Mathf.Clamp01(c.r) * 255f);
				data[header.Length + i * 3 + 1] = (byte)(Mathf.Clamp01(c.g) * 255f);
				data[header.Length + i * 3 + 2] = (byte)(Mathf.Clamp01(c.b) * 255f);
			}
			return data;
		}
	}

	public struct RenderBuffer
	{
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture()
		{
		}

		public static RenderTexture active { get; set; }
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }
		public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0); }
		/// <summary>
		/// Each call makes a new texture and ReleaseTemporary does nothing, whereas Unity reuses
		/// released textures from a pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture { m_width = width, m_height = height }; }

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public class Sprite : Object
	{
		Rect m_rect;
		Texture2D m_texture;

		internal Sprite()
		{
		}

		public Rect rect { get { return m_rect; } }
		public Texture2D texture { get { return m_texture; } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_texture = texture, m_rect = rect }; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

		internal Shader()
		{
		}

		/// <summary>
		/// Any name, even one that names no shader, gives a new shader here, whereas Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		// The most detailed shader level drawn (nothing is drawn: the value is kept).
		public static int globalMaximumLOD { get; set; }

		/// <summary>
		/// Ids count up from 1 in the order names are first asked for; Unity's ids are not tied to
		/// that order.
		/// </summary>
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id))
			{
				id = s_ids.Count + 1;
				s_ids[name] = id;
			}
			return id;
		}

		internal static string IdToName(int id)
		{
			foreach (KeyValuePair<string, int> p in s_ids)
			{
				if (p.Value == id)
				{
					return p.Key;
				}
			}
			return "#" + id;
		}
	}

	// Properties by name, kept in dictionaries; an unset colour reads white, other unset values zero.
	public class Material : Object
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Color[]> m_colorArrays = new Dictionary<string, Color[]>();

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_colorArrays = new Dictionary<string, Color[]>(source.m_colorArrays);
		}

		// As in Unity, a material always has a shader (a blank one: the standard shader).
		public Shader shader { get; set; } = Shader.Find("Standard");
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetColor(string name, Color value) { m_colors[name] = value; }
		public void SetColorArray(string name, Color[] values) { m_colorArrays[name] = values; }
		public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IdToName(nameID), value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }
		public void SetTexture(string name, Texture value) { m_textures[name] = value; }
		/// <summary>
		/// Always true, whereas Unity returns false when the pass cannot be used.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class Mesh : Object
	{
		public Mesh()
		{
		}

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public int subMeshCount { get; set; } = 1;

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}

		/// <summary>
		/// Replaces every triangle and ignores the submesh index, whereas Unity sets only that
		/// submesh's triangles.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public class Font : Object
	{
		internal Font()
		{
		}
	}

	// Blank clips are 0 s long.
	public class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		public float length { get; internal set; }
	}

	// A clip made by code animates its curves' properties (a component's property on the object at the path) and lasts until its last key.
	public class AnimationClip : Object
	{
		readonly List<(string path, Type type, string property, AnimationCurve curve)> m_curves = new List<(string, Type, string, AnimationCurve)>();

		public AnimationClip()
		{
		}

		public float length { get; internal set; }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			m_curves.Add((relativePath, type, propertyName, curve));
			length = Math.Max(length, curve.m_timeEnd);
		}

		// Sets what the clip animates on that object to its values at that time.
		internal void Sample(GameObject root, float time)
		{
			foreach ((string path, Type type, string property, AnimationCurve curve) in m_curves)
			{
				Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
				Component target = t != null ? t.GetComponent(type) : null;
				if (target != null)
				{
					type.GetProperty(property).SetValue(target, curve.Evaluate(time));
				}
			}
		}
	}

	// A straight line between two keys, held before the first and after the last.
	public class AnimationCurve
	{
		internal float m_timeStart;
		internal float m_valueStart;
		internal float m_timeEnd;
		internal float m_valueEnd;

		internal AnimationCurve()
		{
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { m_timeStart = timeStart, m_valueStart = valueStart, m_timeEnd = timeEnd, m_valueEnd = valueEnd };
		}

		/// <summary>
		/// Only one linear segment between two keys; Unity curves can hold any number of keys with
		/// tangents.
		/// </summary>
		internal float Evaluate(float time)
		{
			return time >= m_timeEnd ? m_valueEnd : Mathf.Lerp(m_valueStart, m_valueEnd, (time - m_timeStart) / (m_timeEnd - m_timeStart));
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal RuntimeAnimatorController()
		{
		}
	}

	public static class GL
	{
		public const int QUADS = 7;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void LoadOrtho() { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		/// <summary>
		/// Neither overload writes anything into dest, whereas Unity copies source into it, through
		/// the material if one is given.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
		public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		/// <summary>
		/// Both draw nothing, whereas Unity draws them in the editor's scene view.
		/// </summary>
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot()
		{
		}
	}
}
