// Stand-in for the Unity engine: cameras, animation, sound, particles, renderers, colliders and raycasts, each computed from what the host set up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Screen to world: camera position + ((sx - W/2) * 0.01, (sy - H/2) * 0.01, sz).
	public class Camera : Behaviour
	{
		const float Unit = 0.01f;

		public float fieldOfView { get; set; } = 60f;
		public int cullingMask { get; set; } = -1;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.sObjects)
				{
					if (!go.IsLive || !go.activeInHierarchy || go.tag != "MainCamera") continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			// fieldOfView and rotation play no part, unlike Unity's perspective projection: on an
			// 800x600 screen, (500, 300, 10) from a camera at the origin gives (1, 0, 10).
			return new Vector3(c.x + (position.x - Screen.width / 2f) * Unit, c.y + (position.y - Screen.height / 2f) * Unit, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / Unit + Screen.width / 2f, (position.y - c.y) / Unit + Screen.height / 2f, position.z - c.z);
		}

		/// <summary>
		/// The ray starts on the camera's z plane and always points along +z, whatever the camera's
		/// rotation, while Unity's ray runs from the camera through the screen point.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 pos) { return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), Vector3.forward); }
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
	}

	// Legacy animation: a played clip runs for its length.
	public class Animation : Behaviour
	{
		private List<AnimationState> mStates = new List<AnimationState>();
		[NonSerialized] private AnimationState mPlaying;
		[NonSerialized] private float mStart;

		public AnimationClip clip { get; set; }
		/// <summary>
		/// A clip counts as playing for one length only, whatever its wrap mode, while in Unity a
		/// looping clip goes on playing.
		/// </summary>
		public bool isPlaying { get { return mPlaying != null && Time.time - mStart < mPlaying.length; } }

		public AnimationState this[string name] { get { return mStates.Find(s => s.name == name); } }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			mStates.Add(new AnimationState { name = newName, clip = clip });
		}

		public void RemoveClip(string clipName)
		{
			if (mPlaying != null && mPlaying.name == clipName) mPlaying = null;
			mStates.RemoveAll(s => s.name == clipName);
		}

		public bool Play()
		{
			if (clip == null) return false;
			AnimationState s = mStates.Find(x => x.clip == clip) ?? new AnimationState { name = clip.name, clip = clip };
			return Begin(s);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Begin(s);
		}

		bool Begin(AnimationState s)
		{
			mPlaying = s;
			mStart = Time.time;
			return true;
		}

		// No blending here: the named state simply starts.
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public bool IsPlaying(string name) { return isPlaying && mPlaying.name == name; }
		public void Stop() { mPlaying = null; }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		internal string mName;

		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }

		// Full name ("Base Layer.Win") or the name after the layer ("Win").
		public bool IsName(string name)
		{
			return mName != null && (name == mName || name == mName.Substring(mName.LastIndexOf('.') + 1));
		}
	}

	// Runs its controller's states: default state -> a state whose bool is true -> back when its clip length has run.
	public class Animator : Behaviour
	{
		private RuntimeAnimatorController mController;
		[NonSerialized] private RuntimeAnimatorController.State mState;
		[NonSerialized] private float mTime;
		[NonSerialized] private Dictionary<string, bool> mBools;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return mController; }
			set { mController = value; mState = null; mTime = 0f; }
		}

		RuntimeAnimatorController.State Current
		{
			get
			{
				if (mController == null || mController.mStates.Count == 0) return null;
				return mState ?? (mState = mController.mStates[0]);
			}
		}

		static float Length(RuntimeAnimatorController.State s) { return s.mClip == null ? 0f : s.mClip.length; }

		public void SetBool(string name, bool value)
		{
			if (mBools == null) mBools = new Dictionary<string, bool>();
			mBools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool v;
			return mBools != null && mBools.TryGetValue(name, out v) && v;
		}

		/// <summary>
		/// The layer index is ignored.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			RuntimeAnimatorController.State s = Current;
			if (s == null) return new AnimatorStateInfo();
			float len = Length(s);
			return new AnimatorStateInfo { mName = s.mName, length = len, normalizedTime = len > 0f ? mTime / len : 0f };
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			RuntimeAnimatorController.State s = Current;
			return s == null || s.mClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = s.mClip } };
		}

		internal void Tick()
		{
			RuntimeAnimatorController.State s = Current;
			if (s == null) return;
			RuntimeAnimatorController.State first = mController.mStates[0];
			mTime += Time.deltaTime;
			if (s != first)
			{
				// Unity follows the controller's own transitions, but here a state ends after
				// exactly one clip length: a 2 s clip with deltaTime 0.5 goes back to the default
				// state on the fourth tick.
				if (mTime >= Length(s)) { mState = first; mTime = 0f; }
				return;
			}
			foreach (RuntimeAnimatorController.State st in mController.mStates)
				if (st != first && st.mBool != null && GetBool(st.mBool)) { mState = st; mTime = 0f; break; }
		}
	}

	// Plays its clip for the clip's length; Pause/UnPause keep the position.
	public class AudioSource : Behaviour
	{
		[NonSerialized] private bool mPlaying;
		[NonSerialized] private float mStart;
		[NonSerialized] private float mPausedAt = -1f;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spread { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get { return mPlaying && mPausedAt < 0f && clip != null && (loop || Time.time - mStart < clip.length); } }

		internal override void Awaken()
		{
			base.Awaken();
			if (playOnAwake && enabled) Play();
		}

		public void Play()
		{
			if (clip == null) return;
			mPlaying = true;
			mStart = Time.time;
			mPausedAt = -1f;
		}

		public void Stop() { mPlaying = false; mPausedAt = -1f; }

		public void Pause() { if (isPlaying) mPausedAt = Time.time - mStart; }

		public void UnPause()
		{
			if (!mPlaying || mPausedAt < 0f) return;
			mStart = Time.time - mPausedAt;
			mPausedAt = -1f;
		}
	}

	// Plays for its duration (or until stopped when it loops); plays on awake by default.
	public class ParticleSystem : Component
	{
		[NonSerialized] private bool mPlaying;
		[NonSerialized] private float mStart;

		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get { return mPlaying && (loop || Time.time - mStart < duration); } }

		internal override void Awaken()
		{
			base.Awaken();
			if (playOnAwake) { mPlaying = true; mStart = Time.time; }
		}

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren)) { p.mPlaying = true; p.mStart = Time.time; }
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p.mPlaying = false;
		}

		public bool IsAlive() { return IsAlive(true); }

		/// <summary>
		/// A stopped system is dead at once here, while in Unity it stays alive until the particles
		/// it has emitted have died.
		/// </summary>
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren)) if (p.isPlaying) return true;
			return false;
		}
	}

	// Reading material(s) first gives this renderer its own copies, as Unity does; assigned ones are used as they are.
	public class Renderer : Component
	{
		private Material[] mMaterials = new Material[0];
		[NonSerialized] private bool mOwn;

		public Material material
		{
			get
			{
				if (mMaterials.Length == 0) mMaterials = new Material[1];
				if (mMaterials[0] == null) mMaterials[0] = new Material();
				Own();
				return mMaterials[0];
			}
			set
			{
				if (mMaterials.Length == 0) mMaterials = new Material[1];
				mMaterials[0] = value;
				mOwn = true;
			}
		}

		public Material[] materials
		{
			get { Own(); return (Material[])mMaterials.Clone(); }
			set { mMaterials = (Material[])value.Clone(); mOwn = true; }
		}

		void Own()
		{
			if (mOwn) return;
			mOwn = true;
			for (int i = 0; i < mMaterials.Length; i++)
			{
				if (mMaterials[i] == null) continue;
				Material m = (Material)mMaterials[i].CloneAsset();
				m.name = mMaterials[i].name + " (Instance)";
				mMaterials[i] = m;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		// No skinning runs here, so the snapshot holds no geometry.
		public void BakeMesh(Mesh mesh) { }
	}

	// Every collider is its transform's world box: position +- 0.5 * lossy scale.
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return enabled && gameObject.activeInHierarchy && Hit(ray, maxDistance, ref hitInfo);
		}

		static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		internal bool Hit(Ray ray, float maxDistance, ref RaycastHit hitInfo)
		{
			// Rotation, collider shape and center are ignored. By the slab test, a box at (0, 0,
			// 5) with scale 2 spans z 4 to 6, so a ray from the origin along +z hits at distance
			// 4.
			Vector3 c = transform.position, s = transform.lossyScale;
			float near = 0f, far = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				float o = At(ray.origin, i), d = At(ray.direction, i), h = Math.Abs(At(s, i)) * 0.5f;
				float lo = At(c, i) - h, hi = At(c, i) + h;
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			hitInfo = new RaycastHit { collider = this, distance = near, point = ray.GetPoint(near) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
	}

	public class CapsuleCollider : Collider
	{
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public static class Physics
	{
		/// <summary>
		/// The default mask is -1, so every layer can be hit, while Unity's default skips the
		/// Ignore Raycast layer.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, -1); }

		// Nearest enabled collider on an active object whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (GameObject go in Engine.sObjects)
			{
				if (!go.IsLive || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					RaycastHit h = new RaycastHit();
					if (!c.enabled || !c.Hit(ray, maxDistance, ref h) || (any && h.distance >= hitInfo.distance)) continue;
					hitInfo = h;
					any = true;
				}
			}
			return any;
		}
	}

	public class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts { get; set; } = true;
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}
}
