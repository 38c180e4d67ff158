// Stand-in for UnityEngine's built-in components (renderers, camera, animation, particles, audio, colliders and physics raycasts, canvas): they keep their state and draw nothing; an animation's clip sets what it animates.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_materials;

		public bool enabled { get; set; } = true;

		public Material material
		{
			get { return materials[0]; }
			set { m_materials = new Material[] { value }; }
		}

		// A renderer without materials gets one blank material.
		public Material[] materials
		{
			get
			{
				if (m_materials == null || m_materials.Length == 0)
				{
					m_materials = new Material[] { (Material)Placeholders.MakeAsset(typeof(Material), "Default-Material") };
				}
				return m_materials;
			}
			set { m_materials = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public enum ParticleSystemRenderMode
	{
		Billboard,
		Stretch,
		HorizontalBillboard,
		VerticalBillboard,
		Mesh
	}

	public class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	// Plays on creation and on Play() for one second of game time, then stops.
	public class ParticleSystem : Component
	{
		double m_end = EngineLoop.s_time + 1.0;
		bool m_paused;

		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public float playbackSpeed { get; set; } = 1f;
		public bool isPlaying { get { return !m_paused && EngineLoop.s_time < m_end; } }
		public bool isStopped { get { return !m_paused && EngineLoop.s_time >= m_end; } }

		public void Play()
		{
			m_paused = false;
			m_end = EngineLoop.s_time + 1.0;
		}

		public void Stop()
		{
			m_paused = false;
			m_end = EngineLoop.s_time;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				m_paused = true;
			}
		}

		/// <summary>
		/// Empty here, whereas Unity removes the particles that are alive.
		/// </summary>
		public void Clear()
		{
		}
	}

	// Plays the clip for its length in unscaled time (blank clips: 0 s); a looping clip with a length plays until Stop.
	public class AudioSource : Behaviour
	{
		double m_end = -1.0;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		public bool isPlaying
		{
			get { return m_end >= 0.0 && clip != null && (EngineLoop.s_unscaled < m_end || (loop && clip.length > 0f)); }
		}

		public void Play() { m_end = EngineLoop.s_unscaled + (clip != null ? clip.length / Math.Max(Math.Abs(pitch), 0.01f) : 0f); }
		public void Stop() { m_end = -1.0; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;

		/// <summary>
		/// Always one second, whereas Unity gives the length of the current state's motion.
		/// </summary>
		public float length { get { return 1f; } }
		public bool IsName(string name) { return m_name != null && (m_name == name || name.EndsWith("." + m_name, StringComparison.Ordinal)); }
	}

	// Keeps parameters and the state last played.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
		string m_state;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool isPlayback { get; private set; }

		public void Play(string stateName) { m_state = stateName; }

		// Hash 0 replays the current state.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			if (stateNameHash != 0)
			{
				// A state played by hash is kept as "#" plus the hash, so IsName with the state's
				// real name never matches it; Unity compares hashes and would match.
				m_state = "#" + stateNameHash;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = m_state }; }
		public void SetBool(string name, bool value) { m_params[name] = value; }
		public void SetFloat(string name, float value) { m_params[name] = value; }
		/// <summary>
		/// The trigger stays set until changed by hand, whereas Unity clears it once a transition
		/// uses it.
		/// </summary>
		public void SetTrigger(string name) { m_params[name] = true; }
		public bool GetBool(string name) { object v; return m_params.TryGetValue(name, out v) && v is bool b && b; }
		public float GetFloat(string name) { object v; return m_params.TryGetValue(name, out v) && v is float f ? f : 0f; }
		public void StartPlayback() { isPlayback = true; }
		public void StopPlayback() { isPlayback = false; }
	}

	public class AnimationState : TrackedReference
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	// Play marks the clip playing for its length (blank clips: 0 s) in game time; after each frame's Update the playing clip moves on
	// and sets what it animates, to its end values when it ends. The clip plays when the object comes alive (Unity's playAutomatically).
	// A MonoBehaviour here, so that the frame loop sends it OnEnable and LateUpdate.
	public class Animation : MonoBehaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		double m_end = -1.0;
		AnimationState m_current;

		public AnimationClip clip { get; set; }
		public bool isPlaying { get { return EngineLoop.s_time < m_end; } }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_states.TryGetValue(name, out s))
				{
					AnimationClip c = clip != null && clip.name == name ? clip : (AnimationClip)Placeholders.MakeAsset(typeof(AnimationClip), name);
					s = new AnimationState { name = name, clip = c };
					m_states[name] = s;
				}
				return s;
			}
		}

		public bool Play() { return clip != null ? Play(clip.name) : Play("Default"); }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			s.time = 0f;
			m_end = EngineLoop.s_time + s.length / Math.Max(Math.Abs(s.speed), 0.01f);
			m_current = s;
			return true;
		}

		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = this[animation];
			m_end = Math.Max(m_end, EngineLoop.s_time) + s.length / Math.Max(Math.Abs(s.speed), 0.01f);
			return s;
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states.Values).GetEnumerator(); }

		void OnEnable()
		{
			if (clip != null)
			{
				Play();
			}
		}

		void LateUpdate()
		{
			if (m_current != null)
			{
				m_current.time = Math.Min(m_current.time + Time.deltaTime * Math.Abs(m_current.speed), m_current.length);
				m_current.clip.Sample(gameObject, m_current.time);
				if (m_current.time >= m_current.length)
				{
					m_current = null;
				}
			}
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	// Plain perspective/orthographic projection from the camera's transform onto a Screen.width x Screen.height screen.
	public class Camera : Behaviour
	{
		Matrix4x4? m_worldToCamera;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.s_objects)
				{
					if (!go.m_destroyed && go.CompareTag("MainCamera"))
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.isActiveAndEnabled)
						{
							return c;
						}
					}
				}
				return null;
			}
		}

		Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
			}
		}

		float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		// Camera space looks down -z, as Unity's.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return m_worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
			set { m_worldToCamera = value; }
		}

		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			rect = other.rect;
			targetTexture = other.targetTexture;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			m_worldToCamera = other.m_worldToCamera;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		float HalfHeight(float distance) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * distance; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			float d = -v.z;
			float h = HalfHeight(d);
			if (h == 0f)
			{
				return new Vector3(0.5f, 0.5f, d);
			}
			return new Vector3(v.x / (h * aspect) * 0.5f + 0.5f, v.y / h * 0.5f + 0.5f, d);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Ray ViewportPointToRay(Vector3 pos)
		{
			Matrix4x4 toWorld = worldToCameraMatrix.inverse;
			float x = pos.x * 2f - 1f, y = pos.y * 2f - 1f;
			if (orthographic)
			{
				Vector3 o = new Vector3(x * orthographicSize * aspect, y * orthographicSize, -nearClipPlane);
				return new Ray(toWorld.MultiplyPoint3x4(o), toWorld.MultiplyVector(new Vector3(0f, 0f, -1f)));
			}
			float t = HalfHeight(1f);
			Vector3 dir = new Vector3(x * t * aspect, y * t, -1f);
			return new Ray(toWorld.MultiplyPoint3x4(dir * nearClipPlane), toWorld.MultiplyVector(dir));
		}

		public Ray ScreenPointToRay(Vector3 pos) { return ViewportPointToRay(ScreenToViewportPoint(pos)); }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	// Rays are tested against the world bounds.
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public virtual Bounds bounds { get { return Box(Vector3.zero, Vector3.one); } }

		// The world box around a local box.
		internal Bounds Box(Vector3 center, Vector3 size)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
				b.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return b;
		}

		internal virtual bool Hit(Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			Bounds b = bounds;
			b.extents += Vector3.one * radius;
			float d;
			hit = new RaycastHit();
			if (!b.IntersectRay(ray, out d) || d < 0f || d > maxDistance)
			{
				return false;
			}
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Hit(ray, 0f, maxDistance, out hitInfo); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>
		/// Rays meet the axis-aligned box around the rotated collider, which is larger than the
		/// collider whenever it is rotated; Unity tests the oriented box itself.
		/// </summary>
		public override Bounds bounds { get { return Box(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
			}
		}

		// As in Unity, a ray meets the sphere itself (not its box), and not from inside.
		internal override bool Hit(Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float r = bounds.extents.x + radius;
			Vector3 oc = ray.origin - bounds.center;
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			float d = disc < 0f ? -1f : -b - (float)Math.Sqrt(disc);
			if (d < 0f || d > maxDistance)
			{
				return false;
			}
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}

	/// <summary>
	/// Uses the inherited unit box around its transform, not a mesh, whereas Unity tests the mesh's
	/// triangles.
	/// </summary>
	public class MeshCollider : Collider
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return SphereCast(ray, 0f, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return SphereCast(ray, 0f, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask); }

		// The nearest enabled collider on an active object in the layer mask.
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				// An object on layer 2 is skipped by DefaultRaycastLayers, since bit 2 is cleared
				// in that mask, as in Unity.
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, radius, maxDistance, out h) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public class Canvas : Behaviour, IRectComponent
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		/// <summary>
		/// Only kept; nothing fades or stops input here, whereas Unity applies these to the group's
		/// children.
		/// </summary>
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}
