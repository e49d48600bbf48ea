// The engine stand-in's driver: runs frames (Start, FixedUpdate, Update, coroutines, invokes, LateUpdate, destroys, scene loads),
// calls the scripts' messages by name as Unity does, builds blank placeholders and clones objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private const int MaxPlaceholderDepth = 4;
		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly List<GameObject> sceneObjects = new List<GameObject>();
		private static readonly List<Component> liveComponents = new List<Component>();
		private static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
		private static readonly List<InvokeState> invokes = new List<InvokeState>();
		private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<int, KeyValuePair<string, Type>> scenes = new Dictionary<int, KeyValuePair<string, Type>>();
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		private static int pendingScene = -1;
		private static int loadedScene = -1;

		/// Raised once per frame after Time advances, before any Update: plug-ins deliver queued callbacks here.
		public static event Action BeforeUpdate;

		/// Raised once per frame after Update, coroutines, invokes and LateUpdate: tweens advance here.
		public static event Action AfterUpdate;

		/// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		/// Every exception a script threw inside a message, coroutine or invoke (also logged).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		////////////////////
		// HOST API
		////////////////////

		/// Adds a scene to the build's scene table: loading it builds one placeholder object carrying the root component.
		public static void RegisterScene(int index, string name, Type rootType)
		{
			scenes[index] = new KeyValuePair<string, Type>(name, rootType);
		}

		public static int LoadedScene
		{
			get { return loadedScene; }
		}

		/// The root component the loaded scene was built with.
		public static Component LoadedSceneRoot { get; private set; }

		public static string SceneName(int index)
		{
			KeyValuePair<string, Type> scene;
			return scenes.TryGetValue(index, out scene) ? scene.Key : null;
		}

		public static int SceneIndex(string name)
		{
			foreach (KeyValuePair<int, KeyValuePair<string, Type>> entry in scenes)
			{
				if (entry.Value.Key == name)
				{
					return entry.Key;
				}
			}
			return -1;
		}

		/// Loads a scene now, as the first scene of the game.
		public static void LoadFirstScene(int index)
		{
			RequestSceneLoad(index);
			LoadPendingScene();
		}

		/// Runs one frame of deltaTime seconds (real time; scaled by Time.timeScale for the game's clock).
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Raise(BeforeUpdate);
			RunStarts();
			// FixedUpdate runs exactly once per Step here, whatever deltaTime is, where Unity runs
			// it on its own fixed timestep, zero, one or several times in a frame.
			foreach (Component c in liveComponents.ToArray())
			{
				if (c.started && IsRunning(c))
				{
					CallMessage(c, "FixedUpdate");
				}
			}
			foreach (Component c in liveComponents.ToArray())
			{
				if (c.started && IsRunning(c))
				{
					CallMessage(c, "Update");
				}
			}
			StepCoroutines();
			StepInvokes();
			foreach (Component c in liveComponents.ToArray())
			{
				if (c.started && IsRunning(c))
				{
					CallMessage(c, "LateUpdate");
				}
			}
			Raise(AfterUpdate);
			RunDestroys();
			LoadPendingScene();
		}

		/// Ends the run as the player quits: every live component gets OnApplicationQuit.
		public static void Quit()
		{
			foreach (Component c in liveComponents.ToArray())
			{
				if (!c.isDestroyed)
				{
					CallMessage(c, "OnApplicationQuit");
				}
			}
		}

		/// Destroys every object and clears coroutines, invokes, scenes loaded and time; plug-in frame hooks stay.
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToArray())
			{
				if (go.transform.parent == null && !go.isDestroyed)
				{
					DestroyNow(go);
				}
			}
			sceneObjects.Clear();
			liveComponents.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			Exceptions.Clear();
			Resources.Clear();
			pendingScene = -1;
			loadedScene = -1;
			QuitRequested = false;
			Time.Reset();
		}

		private static void Raise(Action hook)
		{
			if (hook == null)
			{
				return;
			}
			foreach (Action a in hook.GetInvocationList())
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Report(e);
				}
			}
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		////////////////////
		// OBJECTS
		////////////////////

		internal static void Register(GameObject go)
		{
			if (!go.isAsset)
			{
				sceneObjects.Add(go);
			}
		}

		internal static List<GameObject> AllSceneObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject go in sceneObjects)
			{
				if (!go.isDestroyed && !go.isAsset)
				{
					all.Add(go);
				}
			}
			return all;
		}

		internal static List<GameObject> SceneRoots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in AllSceneObjects())
			{
				if (go.transform.parent == null)
				{
					roots.Add(go);
				}
			}
			return roots;
		}

		internal static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && type != typeof(Transform) && !type.ContainsGenericParameters;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				return go.transform;
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && go.GetComponents<Component>().Length >= 0 && FindComponent(go, required) == null && CanAdd(required))
					{
						AddComponent(go, required);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			if (go.isPlaceholder)
			{
				// On a placeholder object, a new component gets its null serialized fields filled,
				// with new child objects where a field wants a game object or component, which
				// Unity's AddComponent never does.
				FillSerializedFields(c, go.placeholderDepth, go);
				PrefabData.ApplyComponent(c);
			}
			liveComponents.Add(c);
			if (go.activeInHierarchy)
			{
				Awaken(c);
			}
			return c;
		}

		private static Component FindComponent(GameObject go, Type type)
		{
			foreach (Component c in go.components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		private static bool IsRunning(Component c)
		{
			if (c.isDestroyed || !c.owner.activeInHierarchy)
			{
				return false;
			}
			Behaviour b = c as Behaviour;
			return b == null || b.enabled;
		}

		private static void Awaken(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				CallMessage(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.enableReceived && !c.isDestroyed && c.owner.activeInHierarchy)
			{
				c.enableReceived = true;
				CallMessage(c, "OnEnable");
			}
		}

		private static void Disable(Component c)
		{
			if (c.enableReceived)
			{
				c.enableReceived = false;
				CallMessage(c, "OnDisable");
			}
		}

		internal static void OnHierarchyActivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!c.isDestroyed && go.activeInHierarchy)
				{
					Awaken(c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					OnHierarchyActivated(child.gameObject);
				}
			}
		}

		internal static void OnHierarchyDeactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Disable(c);
				coroutines.RemoveAll(s => s.owner == c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					OnHierarchyDeactivated(child.gameObject);
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (b.owner == null || !b.owner.activeInHierarchy || !b.awoken)
			{
				return;
			}
			if (b.enabled)
			{
				Awaken(b);
			}
			else
			{
				Disable(b);
			}
		}

		private static void RunStarts()
		{
			foreach (Component c in liveComponents.ToArray())
			{
				if (!c.started && IsRunning(c) && c.awoken)
				{
					c.started = true;
					object result = CallMessage(c, "Start");
					if (result is IEnumerator && c is MonoBehaviour)
					{
						StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		private static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
			pendingDestroys.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> entry in due)
			{
				if (entry.Key)
				{
					DestroyNow(entry.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					OnHierarchyDeactivated(go);
				}
				DestroyTree(go);
				go.transform.SetParentInternal(null);
			}
			else if (component != null && !(component is Transform))
			{
				if (component.owner.activeInHierarchy)
				{
					Disable(component);
				}
				if (component.awoken)
				{
					CallMessage(component, "OnDestroy");
				}
				component.owner.components.Remove(component);
				Forget(component);
			}
			else
			{
				obj.isDestroyed = true;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken && !(c is Transform))
				{
					CallMessage(c, "OnDestroy");
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.components)
			{
				Forget(c);
			}
			go.isDestroyed = true;
			sceneObjects.Remove(go);
		}

		private static void Forget(Component c)
		{
			c.isDestroyed = true;
			liveComponents.Remove(c);
			coroutines.RemoveAll(s => s.owner == c);
			invokes.RemoveAll(s => s.owner == c);
		}

		////////////////////
		// MESSAGES
		////////////////////

		private static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(InstanceMembers))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			methodCache[key] = found;
			return found;
		}

		private static object CallMessage(Component c, string message)
		{
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null || m.GetParameters().Length != 0)
			{
				return null;
			}
			try
			{
				return m.Invoke(c, null);
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		/// Calls a method by name, as SendMessage does: a method with no parameter ignores the argument.
		internal static bool InvokeByName(Component c, string methodName, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), methodName);
			if (m == null)
			{
				return false;
			}
			try
			{
				ParameterInfo[] parameters = m.GetParameters();
				m.Invoke(c, parameters.Length == 0 ? null : new object[] { ConvertArgument(value, parameters[0].ParameterType) });
			}
			catch (Exception e)
			{
				Report(e);
			}
			return true;
		}

		internal static object CallByName(Component c, string methodName, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), methodName);
			if (m == null)
			{
				throw new MissingMethodException(c.GetType().Name, methodName);
			}
			ParameterInfo[] parameters = m.GetParameters();
			return m.Invoke(c, parameters.Length == 0 ? null : new object[] { ConvertArgument(value, parameters[0].ParameterType) });
		}

		/// A handler of Unity's event data that is sent anything else gets a new pointer event at the pointer's position.
		private static object ConvertArgument(object value, Type type)
		{
			if (typeof(EventSystems.BaseEventData).IsAssignableFrom(type) && !type.IsInstanceOfType(value))
			{
				return new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = Input.mousePosition };
			}
			if (value == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			if (type.IsEnum)
			{
				return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
			}
			return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		////////////////////
		// COROUTINES AND INVOKES
		////////////////////

		private class CoroutineState
		{
			public Component owner;
			public Coroutine handle;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitingOn;
			public float resumeTime;
			public bool realtime;
			public int startFrame;
		}

		private class InvokeState
		{
			public Component owner;
			public string method;
			public float time;
			public float repeat;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine handle = new Coroutine();
			handle.routine = routine;
			if (routine == null)
			{
				handle.done = true;
				return handle;
			}
			CoroutineState state = new CoroutineState { owner = owner, handle = handle };
			state.stack.Push(routine);
			if (Advance(state))
			{
				coroutines.Add(state);
			}
			return handle;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle, IEnumerator routine, string methodName)
		{
			foreach (CoroutineState state in coroutines.FindAll(s => s.owner == owner && ((handle != null && s.handle == handle) || (routine != null && s.handle.routine == routine) || (methodName != null && s.handle.methodName == methodName))))
			{
				state.handle.done = true;
				coroutines.Remove(state);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (CoroutineState state in coroutines.FindAll(s => s.owner == owner))
			{
				state.handle.done = true;
				coroutines.Remove(state);
			}
		}

		private static void StepCoroutines()
		{
			foreach (CoroutineState state in coroutines.ToArray())
			{
				if (!coroutines.Contains(state) || state.startFrame == Time.frameCount)
				{
					continue;
				}
				if (state.owner.isDestroyed)
				{
					coroutines.Remove(state);
					continue;
				}
				if (!IsReady(state))
				{
					continue;
				}
				if (!Advance(state))
				{
					coroutines.Remove(state);
				}
			}
		}

		private static bool IsReady(CoroutineState state)
		{
			object wait = state.waitingOn;
			if (wait == null)
			{
				return true;
			}
			if (wait is WaitForSeconds || wait is WaitForSecondsRealtime)
			{
				return (state.realtime ? Time.realtimeSinceStartup : Time.time) >= state.resumeTime;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).done;
			}
			if (wait is WWW)
			{
				return ((WWW)wait).isDone;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			// Every other yielded value resumes the coroutine on the next frame, where Unity, for
			// example, resumes WaitForEndOfFrame later in the same frame.
			return true;
		}

		/// Runs the coroutine to its next yield; false when it has finished.
		private static bool Advance(CoroutineState state)
		{
			state.waitingOn = null;
			state.startFrame = Time.frameCount;
			while (state.stack.Count > 0)
			{
				IEnumerator top = state.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					state.handle.done = true;
					return false;
				}
				if (!more)
				{
					state.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					state.stack.Push((IEnumerator)current);
					continue;
				}
				state.waitingOn = current;
				if (current is WaitForSeconds)
				{
					state.realtime = false;
					state.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
				}
				else if (current is WaitForSecondsRealtime)
				{
					state.realtime = true;
					state.resumeTime = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)current).waitTime;
				}
				return true;
			}
			state.handle.done = true;
			return false;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeState { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(s => s.owner == owner && (method == null || s.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(s => s.owner == owner && s.method == method);
		}

		private static void StepInvokes()
		{
			foreach (InvokeState state in invokes.ToArray())
			{
				if (!invokes.Contains(state) || state.time > Time.time)
				{
					continue;
				}
				if (state.repeat > 0f)
				{
					state.time += state.repeat;
				}
				else
				{
					invokes.Remove(state);
				}
				if (IsRunning(state.owner))
				{
					InvokeByName(state.owner, state.method, null);
				}
			}
		}

		////////////////////
		// SCENES
		////////////////////

		internal static AsyncOperation RequestSceneLoad(int index)
		{
			if (!scenes.ContainsKey(index))
			{
				Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
				return new AsyncOperation { isDone = true };
			}
			pendingScene = index;
			sceneLoad = new AsyncOperation();
			return sceneLoad;
		}

		private static AsyncOperation sceneLoad;

		private static void LoadPendingScene()
		{
			if (pendingScene < 0)
			{
				return;
			}
			int index = pendingScene;
			pendingScene = -1;
			foreach (GameObject root in SceneRoots())
			{
				if (!root.keepOnLoad && !root.isDestroyed)
				{
					DestroyNow(root);
				}
			}
			pendingDestroys.RemoveAll(p => !p.Key);
			loadedScene = index;
			KeyValuePair<string, Type> scene = scenes[index];
			Debug.Log("Loading scene " + index + " (" + scene.Key + ")");
			PrefabData.BuildScene(scene.Key);
			GameObject sceneRoot = new GameObject(scene.Value.Name);
			sceneRoot.isPlaceholder = true;
			LoadedSceneRoot = sceneRoot.AddComponent(scene.Value);
			if (sceneLoad != null)
			{
				sceneLoad.isDone = true;
				sceneLoad.progress = 1f;
			}
		}

		////////////////////
		// PLACEHOLDERS
		////////////////////

		internal static GameObject CreatePlaceholder(string name, bool asset, Transform parent, int depth)
		{
			GameObject go = new GameObject(name, asset, parent);
			go.isPlaceholder = true;
			go.placeholderDepth = depth;
			return go;
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(InstanceMembers))
				{
					if (IsSerialized(field))
					{
						yield return field;
					}
				}
			}
		}

		/// Fills each null serialized field as a prefab would have it: engine objects with placeholders named after the field,
		/// serializable classes with new instances, strings blank, a string array with one blank string (a list of names the
		/// game picks from is never empty), other arrays and lists empty. The engine's own references to other components
		/// (a toggle's group) stay empty, as a prefab leaves them unless it sets them.
		internal static void FillSerializedFields(object target, int depth, GameObject owner)
		{
			if (depth >= MaxPlaceholderDepth)
			{
				return;
			}
			foreach (FieldInfo field in SerializedFields(target.GetType()))
			{
				if (field.GetValue(target) != null || (field.DeclaringType.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(field.FieldType)))
				{
					continue;
				}
				object value = CreateFieldValue(field.FieldType, field.Name, depth, owner);
				if (value != null)
				{
					field.SetValue(target, value);
				}
			}
		}

		private static object CreateFieldValue(Type type, string name, int depth, GameObject owner)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type == typeof(string[]))
			{
				return new string[] { "" };
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject))
			{
				return CreatePlaceholder(name, owner.isAsset, owner.transform, depth + 1);
			}
			if (typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				// A script's reference to the script of an enclosing object (a panel's scene root) points at it, as in the prefab.
				for (Transform t = owner.transform; t != null; t = t.parent)
				{
					Component enclosing = FindComponent(t.gameObject, type);
					if (enclosing != null)
					{
						return enclosing;
					}
				}
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (!CanAdd(type) && type != typeof(Transform) && type != typeof(RectTransform))
				{
					return null;
				}
				GameObject child = CreatePlaceholder(name, owner.isAsset, owner.transform, depth + 1);
				return child.GetComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
				{
					return null;
				}
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
			{
				object instance = Activator.CreateInstance(type);
				FillSerializedFields(instance, depth + 1, owner);
				return instance;
			}
			return null;
		}

		////////////////////
		// INSTANTIATE
		////////////////////

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopySerialized(original, copy, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopySerialized(pair.Key, pair.Value, map);
				}
			}
			if (parent != null)
			{
				clone.transform.SetParentInternal(parent);
			}
			if (position.HasValue)
			{
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			if (clone.activeInHierarchy)
			{
				OnHierarchyActivated(clone);
			}
			return original is GameObject ? (Object)clone : (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name, false, parent);
			clone.isPlaceholder = source.isPlaceholder;
			clone.placeholderDepth = source.placeholderDepth;
			clone.activeFlag = source.activeFlag;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			RectTransform from = (RectTransform)source.transform;
			RectTransform to = (RectTransform)clone.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			to.sizeDelta = from.sizeDelta;
			to.anchorMin = from.anchorMin;
			to.anchorMax = from.anchorMax;
			to.pivot = from.pivot;
			map[from] = to;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.isDestroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = clone;
				if (c is Behaviour)
				{
					((Behaviour)copy).enabled = ((Behaviour)c).enabled;
				}
				clone.components.Add(copy);
				liveComponents.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, clone.transform, map);
			}
			return clone;
		}

		private static void CopySerialized(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo field in SerializedFields(from.GetType()))
			{
				field.SetValue(to, CopyValue(field.GetValue(from), map));
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			object mapped;
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			if (value is Object || value is Delegate)
			{
				return value;
			}
			if (value is Array)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().IsClass && value.GetType().GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(value.GetType());
				CopySerialized(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
