// Stand-in for the Unity engine: the host's controls (Engine) and the frame loop that sends messages, runs coroutines and destroys objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives the stubbed world from the host: Step runs one frame of fixed length, sending Start
	/// and Update, resuming coroutines and due Invoke calls, ticking animators, resuming
	/// end-of-frame coroutines and then destroying queued objects; Run repeats Step, and the other
	/// members load scenes, send messages by reflection and clone object trees.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		internal const int ScreenWidth = 1024;
		internal const int ScreenHeight = 768;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static readonly List<string> Logs = new List<string>();

		internal class Call
		{
			public MonoBehaviour mOwner;
			public string mName;
			public float mTime;
		}

		internal static List<GameObject> sObjects = new List<GameObject>();
		internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static List<Call> sInvokes = new List<Call>();
		internal static List<Object> sDestroyQueue = new List<Object>();
		internal static Dictionary<string, Object> sResources = new Dictionary<string, Object>();
		internal static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		internal static string sPendingScene;
		internal static int sPendingFrames;
		internal static string sActiveScene = "Main";
		internal static HashSet<KeyCode> sKeysPending = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
		internal static int sFrame;
		static Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

		// A fresh world: every object, resource, scene, key and log dropped without messages.
		public static void Reset()
		{
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents) c.mDestroyed = true;
			}
			foreach (Object o in sResources.Values) o.mDestroyed = true;
			sObjects.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sDestroyQueue.Clear();
			sResources.Clear();
			sScenes.Clear();
			sPendingScene = null;
			sActiveScene = "Main";
			sKeysPending.Clear();
			sKeysDown.Clear();
			Logs.Clear();
			sFrame = 0;
			Random.sRandom = new System.Random(0);
			Platform = RuntimePlatform.LinuxPlayer;
			SceneManagement.SceneManager.Clear();
		}

		public static void Step()
		{
			sFrame++;
			sKeysDown = new HashSet<KeyCode>(sKeysPending);
			sKeysPending.Clear();
			if (sPendingScene != null && sPendingFrames-- <= 0) LoadScene();

			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (b.mStarted || !b.mAwoken || !Runs(b)) continue;
				b.mStarted = true;
				Send(b, "Start");
			}
			// Update is the only per-frame message sent, while Unity also sends FixedUpdate and
			// LateUpdate, which this loop never calls.
			foreach (MonoBehaviour b in sBehaviours.ToArray())
				if (b.mStarted && Runs(b)) Send(b, "Update");

			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mDone || c.mEndOfFrame || c.mFrame >= sFrame) continue;
				if (c.mWaitFor != null ? !c.mWaitFor.mDone : Time.time + 1e-5f < c.mUntil) continue;
				Resume(c);
			}

			foreach (Call k in sInvokes.ToArray())
			{
				if (Time.time + 1e-5f < k.mTime || !sInvokes.Remove(k)) continue;
				if (!k.mOwner.mDestroyed) Send(k.mOwner, k.mName);
			}

			foreach (GameObject go in sObjects.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) continue;
				foreach (Component c in go.mComponents.ToArray())
					if (c is Animator && ((Animator)c).enabled) ((Animator)c).Tick();
			}

			// End of frame: only coroutines that were already waiting for it.
			foreach (Coroutine c in sCoroutines.FindAll(w => w.mEndOfFrame))
				if (!c.mDone && c.mEndOfFrame) Resume(c);

			while (sDestroyQueue.Count > 0)
			{
				Object o = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			sKeysDown.Clear();
		}

		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time + 1e-4f < end) Step();
		}

		public static void PressKey(KeyCode key) { sKeysPending.Add(key); }

		public static void AddResource(string path, Object asset)
		{
			if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
			if (asset is GameObject) ((GameObject)asset).mAsset = true;
			sResources[path] = asset;
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.mAsset = true;
			return go;
		}

		// Scenes are not written: the host gives a builder that makes a scene's objects when it loads.
		public static void AddScene(string name, Action builder) { sScenes[name] = builder; }

		static bool Runs(MonoBehaviour b) { return !b.mDestroyed && b.gameObject.IsLive && b.isActiveAndEnabled; }

		static void LoadScene()
		{
			string name = sPendingScene;
			sPendingScene = null;
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent == null && !go.mKeep && !go.IsAsset) DestroyNow(go);
			sActiveScene = name;
			Action builder;
			if (sScenes.TryGetValue(name, out builder)) builder();
			SceneManagement.SceneManager.Loaded();
		}

		// ---- messages ----

		// Found by name on the most-derived class first, private ones included.
		internal static MethodInfo FindMethod(Type type, string name, int maxArgs)
		{
			MethodInfo found;
			if (sMethods.TryGetValue((type, name, maxArgs), out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= maxArgs) { found = m; break; }
			sMethods[(type, name, maxArgs)] = found;
			return found;
		}

		internal static void Send(Component target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
				if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r, null);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
		}

		// As Unity does, an exception in a message or coroutine is logged and the frame goes on.
		static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message);
			Console.WriteLine(e.StackTrace);
		}

		internal static void Wake(Component c)
		{
			if (c.mDestroyed || !c.mGameObject.activeInHierarchy) return;
			if (!c.mAwoken) c.Awaken();
			if (c is Behaviour) ((Behaviour)c).SyncEnabled();
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray()) Wake(c);
			foreach (Transform child in go.transform.mChildren.ToArray())
				if (child.gameObject.mActiveSelf) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go, bool root)
		{
			if (!root && !go.mActiveSelf) return;
			foreach (Component c in go.mComponents.ToArray())
			{
				if (c is Behaviour) ((Behaviour)c).SyncEnabled();
				if (c is MonoBehaviour) StopAll((MonoBehaviour)c);
			}
			foreach (Transform child in go.transform.mChildren.ToArray()) Deactivate(child.gameObject, false);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.IsLive || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { mOwner = owner, mRoutine = routine, mName = name };
			sCoroutines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (c.mDone) return;
			bool more;
			try { more = c.mRoutine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (c.mDone) return;
			if (!more)
			{
				Stop(c);
				foreach (Coroutine w in sCoroutines.ToArray())
					if (w.mWaitFor == c && !w.mDone) Resume(w);
				return;
			}
			object y = c.mRoutine.Current;
			c.mFrame = sFrame;
			c.mUntil = 0f;
			c.mEndOfFrame = y is WaitForEndOfFrame;
			c.mWaitFor = null;
			if (y is WaitForSeconds) c.mUntil = Time.time + ((WaitForSeconds)y).mSeconds;
			else if (y is Coroutine) c.mWaitFor = (Coroutine)y;
			else if (y is IEnumerator) c.mWaitFor = StartCoroutine(c.mOwner, (IEnumerator)y, null);
		}

		internal static void Stop(Coroutine c)
		{
			c.mDone = true;
			sCoroutines.Remove(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (c.mOwner == owner) Stop(c);
		}

		// ---- destroy ----

		static void DestroyNow(Object o)
		{
			if (o.mDestroyed) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			bool whole = (object)go != null;
			if (!whole && (object)comp == null) { o.mDestroyed = true; return; }
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			List<Component> all = new List<Component>();
			if (whole) Gather(go, all); else all.Add(comp);
			foreach (Component c in all)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.mEnabledSent) { b.mEnabledSent = false; Send(b, "OnDisable"); }
			}
			foreach (Component c in all) if (c is MonoBehaviour && c.mAwoken) Send(c, "OnDestroy");
			if (whole && go.transform.mParent != null) go.transform.mParent.mChildren.Remove(go.transform);
			if (!whole) comp.mGameObject.mComponents.Remove(comp);
			foreach (Component c in all)
			{
				c.mDestroyed = true;
				c.mGameObject.mDestroyed |= whole;
				if (whole) sObjects.Remove(c.mGameObject);
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null) continue;
				sBehaviours.Remove(mb);
				StopAll(mb);
				sInvokes.RemoveAll(k => k.mOwner == mb);
			}
		}

		static void Gather(GameObject go, List<Component> all)
		{
			all.AddRange(go.mComponents);
			foreach (Transform child in go.transform.mChildren) Gather(child.gameObject, all);
		}

		// ---- instantiate ----

		internal static Object Clone(Object original)
		{
			if (original == null) return null;
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				Object a = original.CloneAsset();
				a.name = original.name + "(Clone)";
				return a;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
			copy.name = src.name + "(Clone)";
			Transform t = copy.transform;
			t.position = src.transform.position;
			t.WorldRotation = src.transform.WorldRotation;
			if (copy.IsLive && copy.activeInHierarchy) Activate(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			g.mActiveSelf = src.mActiveSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform)
				{
					if (c is RectTransform) g.MakeRect();
					map[c] = g.transform;
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.mGameObject = g;
				g.mComponents.Add(n);
				if (n is MonoBehaviour) sBehaviours.Add((MonoBehaviour)n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.mChildren)
			{
				Transform k = CloneTree(child.gameObject, map).transform;
				k.mParent = g.transform;
				g.transform.mChildren.Add(k);
			}
			return g;
		}

		// Every instance field (private and base ones too) except the engine's own bookkeeping and delegates.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			// Private fields without [SerializeField] are copied here as well, while Unity's
			// Instantiate copies only serialized fields, so such a field on a Unity clone keeps
			// the value its constructor or initializer gives.
			for (Type t = src.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		// References into the cloned hierarchy point at the clones; arrays, lists and the game's [Serializable] objects are copied.
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if ((object)o != null) { Object r; return map.TryGetValue(o, out r) ? r : v; }
			Array a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			Type st = v == null ? null : v.GetType();
			if (st != null && st.IsGenericType && st.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(st);
				foreach (object e in (IList)v) n.Add(Remap(e, map));
				return n;
			}
			if (st != null && st.IsClass && st.IsDefined(typeof(SerializableAttribute), false) && st.Assembly != typeof(object).Assembly && st.Assembly != typeof(Engine).Assembly)
			{
				object s = Activator.CreateInstance(st, true);
				CopyFields(v, s, map);
				return s;
			}
			return v;
		}
	}
}
