// Stand-in for the Unity engine: objects, game objects, components, transforms, behaviours and their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model in memory: each game object keeps its components in a list
	/// whose first entry is its Transform, and activation, AddComponent and reparenting call into
	/// Engine at once to send Awake, OnEnable and OnDisable, while Destroy only queues the object
	/// for Engine to remove at the end of the frame.
	/// </summary>
	public class Object
	{
		[NonSerialized] private string mName = "";
		[NonSerialized] internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value; } }

		static bool IsDead(Object o) { return (object)o == null || o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return IsDead(b);
			if ((object)b == null) return IsDead(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (obj != null && !Engine.sDestroyQueue.Contains(obj)) Engine.sDestroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component).gameObject;
			go.transform.root.gameObject.mKeep = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

		// Copy for Instantiate of a plain asset (textures, materials, sprites).
		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.mDestroyed = false;
			return o;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform mTransform;
		[NonSerialized] internal List<Component> mComponents = new List<Component>();
		[NonSerialized] internal bool mActiveSelf = true;
		[NonSerialized] internal bool mAsset;
		[NonSerialized] internal bool mKeep;

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Engine.sObjects.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when a tag is set that
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); }
		}
		internal bool IsAsset { get { return mAsset || (mTransform.mParent != null && mTransform.mParent.gameObject.IsAsset); } }
		internal bool IsLive { get { return !mDestroyed && !IsAsset; } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			if (IsAsset || was == activeInHierarchy) return;
			if (value) Engine.Activate(this); else Engine.Deactivate(this, true);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents) if (c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents) if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.mComponents) if (c is T) list.Add((T)(object)c);
			foreach (Transform child in go.mTransform.mChildren) Collect(child.gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent<Component>(r.mType) == null) AddComponent(r.mType);
			if (type == typeof(Transform)) return mTransform;
			if (type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI") MakeRect();
			if (type == typeof(RectTransform)) return mTransform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour) Engine.sBehaviours.Add((MonoBehaviour)c);
			if (!IsAsset && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		internal T GetComponent<T>(Type type) where T : class
		{
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c)) return c as T;
			return null;
		}

		// A UI object's Transform becomes a RectTransform that keeps its place in the hierarchy.
		internal void MakeRect()
		{
			if (mTransform is RectTransform) return;
			Transform old = mTransform;
			RectTransform rt = new RectTransform();
			rt.mGameObject = this;
			rt.mLocalPosition = old.mLocalPosition;
			rt.mLocalRotation = old.mLocalRotation;
			rt.mLocalScale = old.mLocalScale;
			rt.mParent = old.mParent;
			rt.mChildren = old.mChildren;
			foreach (Transform child in rt.mChildren) child.mParent = rt;
			if (rt.mParent != null) rt.mParent.mChildren[rt.mParent.mChildren.IndexOf(old)] = rt;
			mComponents[0] = rt;
			mTransform = rt;
			old.mDestroyed = true;
		}

		// Active scene objects only; a name with '/' is matched as a path of parent names.
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.sObjects)
			{
				if (!go.IsLive || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.mTransform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.mParent;
					if (t == null || t.name != parts[i]) break;
				}
				if (i < 0 && (!name.StartsWith("/") || t.mParent == null)) return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined just finds nothing and gives null in this stub, while Unity
		/// throws for an undefined tag.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.sObjects)
				if (go.IsLive && go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject mGameObject;
		[NonSerialized] internal bool mAwoken;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

		// First activation of the object (engine components play on awake here).
		internal virtual void Awaken() { mAwoken = true; }
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform mParent;
		[NonSerialized] internal List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quat mLocalRotation = Quat.identity;
		internal Vector3 mLocalScale = Vector3.one;

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == mParent) return;
			GameObject go = gameObject;
			bool was = go.activeInHierarchy && !go.IsAsset;
			Vector3 pos = position, scale = lossyScale;
			Quat rot = WorldRotation;
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = parent;
			if (parent != null) parent.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				WorldRotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool now = go.activeInHierarchy && !go.IsAsset;
			if (now && !was) Engine.Activate(go);
			else if (was && !now) Engine.Deactivate(go, true);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		internal Quat WorldRotation
		{
			get { return mParent == null ? mLocalRotation : mParent.WorldRotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : mParent.WorldRotation.Inverse() * value; }
		}

		public Vector3 localEulerAngles { get { return mLocalRotation.ToEuler(); } set { mLocalRotation = Quat.Euler(value); } }
		public Vector3 eulerAngles { get { return WorldRotation.ToEuler(); } set { WorldRotation = Quat.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? local : mParent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (mParent == null ? p : mParent.InverseTransformPoint(p)) - mLocalPosition;
			local = mLocalRotation.Inverse() * local;
			return new Vector3(Div(local.x, mLocalScale.x), Div(local.y, mLocalScale.y), Div(local.z, mLocalScale.z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			mLocalRotation = mLocalRotation * Quat.Euler(new Vector3(xAngle, yAngle, zAngle));
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) WorldRotation = Quat.LookRotation(dir, Vector3.up);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in t.mChildren) if (child.name == part) { found = child; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }

		public int GetSiblingIndex()
		{
			if (mParent != null) return mParent.mChildren.IndexOf(this);
			int i = 0;
			foreach (GameObject go in Engine.sObjects)
			{
				if (go.mTransform == this) return i;
				if (go.mTransform.mParent == null && go.IsLive) i++;
			}
			return 0;
		}

		public void SetSiblingIndex(int index)
		{
			// A root object is left where it is in this stub, while Unity's SetSiblingIndex
			// reorders a root object among the scene's root objects.
			if (mParent == null) return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
		}
	}

	// Anchors and pivot at the centre: the anchored position is the local position.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
	}

	public class Behaviour : Component
	{
		private bool mEnabled = true;
		[NonSerialized] internal bool mEnabledSent;

		public bool enabled { get { return mEnabled; } set { mEnabled = value; SyncEnabled(); } }
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject.activeInHierarchy; } }

		// Sends OnEnable / OnDisable when the behaviour's effective state changes.
		internal void SyncEnabled()
		{
			bool on = mEnabled && mAwoken && !mDestroyed && mGameObject.IsLive && mGameObject.activeInHierarchy;
			if (on == mEnabledSent) return;
			mEnabledSent = on;
			if (this is MonoBehaviour) Engine.Send(this, on ? "OnEnable" : "OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool mStarted;

		internal override void Awaken()
		{
			base.Awaken();
			Engine.Send(this, "Awake");
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.sCoroutines.ToArray())
				if (c.mOwner == this && c.mName == methodName) Engine.Stop(c);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.sInvokes.Add(new Engine.Call { mOwner = this, mName = methodName, mTime = Time.time + time });
		}

		public void CancelInvoke() { Engine.sInvokes.RemoveAll(c => c.mOwner == this); }

		public void CancelInvoke(string methodName) { Engine.sInvokes.RemoveAll(c => c.mOwner == this && c.mName == methodName); }

		public bool IsInvoking(string methodName) { return Engine.sInvokes.Exists(c => c.mOwner == this && c.mName == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mName;
		internal bool mDone;
		internal int mFrame;
		internal float mUntil;
		internal bool mEndOfFrame;
		internal Coroutine mWaitFor;
	}

	public class WaitForSeconds
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type mType;
		public RequireComponent(Type requiredComponent) { mType = requiredComponent; }
	}
}
