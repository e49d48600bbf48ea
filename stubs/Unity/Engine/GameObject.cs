// Stand-in for Unity's GameObject: components, name, tag, layer, active flags, messages and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform ownTransform;
		internal bool activeFlag = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		internal bool isPlaceholder;
		internal int placeholderDepth;
		private string objectTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false, null)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false, null)
		{
			foreach (Type type in components)
			{
				this.AddComponent(type);
			}
		}

		internal GameObject(string name, bool asset, Transform parent)
		{
			this.name = name;
			this.isAsset = asset;
			// Every object here gets a RectTransform, where Unity's new GameObject gets a plain
			// Transform, so code that checks for a RectTransform finds one on every object.
			this.ownTransform = new RectTransform();
			this.ownTransform.owner = this;
			this.components.Add(this.ownTransform);
			if (parent != null)
			{
				this.ownTransform.SetParentInternal(parent);
			}
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return this.ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return this.objectTag; }
			// Any string is accepted, where Unity throws for a tag that is not defined.
			set { this.objectTag = value; }
		}

		/// <summary>
		/// Any int is accepted, where Unity rejects a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return this.activeFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!this.activeFlag || this.isAsset || this.isDestroyed)
				{
					return false;
				}
				Transform parent = this.ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public bool CompareTag(string tag)
		{
			return this.objectTag == tag;
		}

		public void SetActive(bool value)
		{
			if (this.activeFlag == value)
			{
				return;
			}
			bool wasActive = this.activeInHierarchy;
			this.activeFlag = value;
			bool isActive = this.activeInHierarchy;
			if (!wasActive && isActive)
			{
				Engine.OnHierarchyActivated(this);
			}
			else if (wasActive && !isActive)
			{
				Engine.OnHierarchyDeactivated(this);
			}
		}

		////////////////////
		// COMPONENTS
		////////////////////

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)this.GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in this.components)
			{
				if (type.IsInstanceOfType(c) && !c.isDestroyed)
				{
					return c;
				}
			}
			// A placeholder adds a missing addable component and returns it, where Unity returns
			// null.
			if (this.isPlaceholder && Engine.CanAdd(type))
			{
				return this.AddComponent(type);
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in this.components)
			{
				if (c.GetType().Name == type && !c.isDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in this.components)
			{
				if (c is T && !c.isDestroyed)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return this.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = this.FindInChildren<T>(includeInactive, true);
			if (found.Length > 0)
			{
				return found[0];
			}
			// As with GetComponent, a placeholder adds the missing component instead of giving
			// null.
			if (this.isPlaceholder && Engine.CanAdd(typeof(T)))
			{
				return (T)(object)this.AddComponent(typeof(T));
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return this.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			T[] found = this.FindInChildren<T>(includeInactive, false);
			// A placeholder with no match adds one component and returns it alone, where Unity
			// returns an empty array.
			if (found.Length == 0 && this.isPlaceholder && Engine.CanAdd(typeof(T)))
			{
				return new T[] { (T)(object)this.AddComponent(typeof(T)) };
			}
			return found;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = this.ownTransform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy && !this.isAsset)
				{
					continue;
				}
				foreach (Component c in t.gameObject.components)
				{
					if (c is T && !c.isDestroyed)
					{
						return (T)(object)c;
					}
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = this.ownTransform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy && !this.isAsset)
				{
					continue;
				}
				foreach (Component c in t.gameObject.components)
				{
					if (c is T && !c.isDestroyed)
					{
						found.Add((T)(object)c);
					}
				}
			}
			return found.ToArray();
		}

		private T[] FindInChildren<T>(bool includeInactive, bool firstOnly)
		{
			List<T> found = new List<T>();
			List<GameObject> queue = new List<GameObject> { this };
			for (int i = 0; i < queue.Count; i++)
			{
				GameObject go = queue[i];
				if (!includeInactive && !go.activeInHierarchy && !go.isAsset)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is T && !c.isDestroyed)
					{
						found.Add((T)(object)c);
						if (firstOnly)
						{
							return found.ToArray();
						}
					}
				}
				foreach (Transform child in go.ownTransform.children)
				{
					queue.Add(child.gameObject);
				}
			}
			return found.ToArray();
		}

		////////////////////
		// MESSAGES
		////////////////////

		public void SendMessage(string methodName)
		{
			this.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			this.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			this.SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in this.components.ToArray())
			{
				received |= Engine.InvokeByName(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			this.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			this.BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in this.FindInChildren<Component>(false, false))
			{
				received |= Engine.InvokeByName(c, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		////////////////////
		// FIND
		////////////////////

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
				foreach (GameObject root in Engine.SceneRoots())
				{
					if (root.name == parts[0] && root.activeInHierarchy)
					{
						Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			// A placeholder is named after its field ("canvas" for the scene's "Canvas").
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (go.isPlaceholder && string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase) && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (go.objectTag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (go.objectTag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
