/*
 * Finds GameObjects by scene path or tag and uses reflection to set a member on, or call a method
 * of, a component named by a string. It also instantiates prefabs, either from a Resources path or
 * from a given prefab, with an optional parent, position and sibling order, and offers small
 * hierarchy helpers. The path and tag variants only look up the object and pass it to the
 * GameObject variants, which do nothing or return null when the object, component or member is not
 * found. Most parenting overloads first instantiate through the two-argument InstantiatePrefab and
 * then reparent, while the world-position overloads instantiate at that position and keep it when
 * parenting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public static class GameObjectUtils
{
	/// <summary>
	/// Prepended to every string path given to the prefab loaders, so a path of "UI/Card" loads
	/// "Prefabs/UI/Card" from a Resources folder.
	/// </summary>
	private const string PREFAB_BASE_PATH = "Prefabs/";

	/// <summary>
	/// GameObject.Find matches active objects by name or hierarchy path; when nothing matches, the
	/// call is skipped without any error.
	/// </summary>
	public static void SetGameObjectMonoBehaviorPropertyWithPath (string path, string monoBehaviorName, string propertyName, object propertyValue)
	{
		GameObject go = GameObject.Find (path);

		if (go != null) {
			SetGameObjectMonoBehaviorProperty (go, monoBehaviorName, propertyName, propertyValue);
		}
	}

	/// <summary>
	/// FindGameObjectWithTag returns a single active object with the tag; when several objects
	/// share the tag, this method does not choose which one is used.
	/// </summary>
	public static void SetGameObjectMonoBehaviorPropertyWithTag (string tag, string monoBehaviorName, string propertyName, object propertyValue)
	{
		GameObject go = GameObject.FindGameObjectWithTag (tag);

		if (go != null) {
			SetGameObjectMonoBehaviorProperty (go, monoBehaviorName, propertyName, propertyValue);
		}
	}

	// we can set a value to a property on any gameobject monobehavior with this
	public static void SetGameObjectMonoBehaviorProperty (GameObject go, string monoBehaviorName, string propertyName, object propertyValue)
	{
		// The component is looked up by its type name string, and a missing component means
		// nothing is set.
		Component monoBehavior = go.GetComponent (monoBehaviorName);
		
		if (monoBehavior != null) {
			var type = monoBehavior.GetType ();

			// Members are tried in a fixed order: non-public instance property, public instance
			// property, non-public instance field, then public instance field. The first match
			// receives the value, and a name that matches none of them is ignored silently.
			PropertyInfo info = type.GetProperty (propertyName, BindingFlags.NonPublic | BindingFlags.Instance);
			
			if (info != null) {
				info.SetValue (monoBehavior, propertyValue, BindingFlags.Default | BindingFlags.SetProperty | BindingFlags.NonPublic | BindingFlags.Instance, null, null, System.Globalization.CultureInfo.InvariantCulture);
			}
			else {
				info = type.GetProperty (propertyName, BindingFlags.Public | BindingFlags.Instance);
				
				if (info != null) {
					info.SetValue (monoBehavior, propertyValue, BindingFlags.Default | BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance, null, null, System.Globalization.CultureInfo.InvariantCulture);
				}
				else {
					FieldInfo fieldInfo = type.GetField (propertyName, BindingFlags.NonPublic | BindingFlags.Instance);
					
					if (fieldInfo != null) {
						fieldInfo.SetValue (monoBehavior, propertyValue, BindingFlags.Default | BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Instance, null, System.Globalization.CultureInfo.InvariantCulture);
					}
					else {
						fieldInfo = type.GetField (propertyName, BindingFlags.Public | BindingFlags.Instance);
						
						if (fieldInfo != null) {
							fieldInfo.SetValue (monoBehavior, propertyValue, BindingFlags.Default | BindingFlags.SetField | BindingFlags.Public | BindingFlags.Instance, null, System.Globalization.CultureInfo.InvariantCulture);
						}
					}
				}
			}
		}
	}
	
	public static object CallGameObjectMonoBehaviorMethodWithPath (string path, string monoBehaviorName, string methodName, object arg0 = null, object arg1 = null, object arg2 = null)
	{
		GameObject go = GameObject.Find (path);
		
		if (go != null) {
			return CallGameObjectMonoBehaviorMethod (go, monoBehaviorName, methodName, arg0, arg1, arg2);
		}
		
		// Null comes back both when no object is found and when the invoked method returns null or
		// is void, so a caller cannot tell these cases apart by the result.
		return null;
	}
	
	public static object CallGameObjectMonoBehaviorMethodWithTag (string tag, string monoBehaviorName, string methodName, object arg0 = null, object arg1 = null, object arg2 = null)
	{
		GameObject go = GameObject.FindGameObjectWithTag (tag);
		
		if (go != null) {
			return CallGameObjectMonoBehaviorMethod (go, monoBehaviorName, methodName, arg0, arg1, arg2);
		}
		
		return null;
	}

	//For private method using reflection can happen which can reduce performance for code Optimization...
	public static object CallGameObjectMonoBehaviorMethod (GameObject go, string monoBehaviorName, string methodName, object arg0 = null, object arg1 = null, object arg2 = null)
	{
		// The component is found by its type name, and null is returned if it is absent.
		Component monoBehavior = go.GetComponent (monoBehaviorName);
		
		if (monoBehavior != null) {
			// Only non-null arguments are forwarded, in their given order, so passing null for
			// arg0 and a value for arg1 sends that value as the first argument.
			var args = new List<object> ();

			if (arg0 != null) {
				args.Add (arg0);
			}

			if (arg1 != null) {
				args.Add (arg1);
			}

			if (arg2 != null) {
				args.Add (arg2);
			}

			var type = monoBehavior.GetType ();

			// Boxed long values become int and double values become float before the call, so such
			// numbers can match int and float parameters; for example 3L becomes 3 and 0.5 becomes
			// 0.5f. Convert.ToInt32 throws OverflowException for a long outside the int range.
			for (int i=0; i<args.Count; ++i) {
				var myobj = args [i];

				switch (Type.GetTypeCode (myobj.GetType ())) {
				case TypeCode.Int64:
					args [i] = Convert.ToInt32 (myobj);
					break;
				case TypeCode.Double:
					args [i] = Convert.ToSingle (myobj);
					break;
				}
			}

			// The non-public instance method is tried before the public one, and GetMethod by name
			// alone throws AmbiguousMatchException when the type has overloads of that name.
			MethodInfo info = type.GetMethod (methodName, BindingFlags.NonPublic | BindingFlags.Instance);
			
			if (info != null) {
				return info.Invoke (monoBehavior, BindingFlags.Default | BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding | BindingFlags.NonPublic | BindingFlags.Instance, null, args.ToArray (), System.Globalization.CultureInfo.InvariantCulture);
			}
			else {
				info = type.GetMethod (methodName, BindingFlags.Public | BindingFlags.Instance);
				
				if (info != null) {
					return info.Invoke (monoBehavior, BindingFlags.Default | BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding | BindingFlags.Public | BindingFlags.Instance, null, args.ToArray (), System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			
			// Reached when no instance method of that name exists on the component's type.
			return null;
		}
		
		return null;
	}

	// instantiate a prefab
	// Also note - the default prefab base path will be used - "Prefabs/"
	public static GameObject InstantiatePrefab (string path, string name)
	{
		// The other string-path overloads that take a parent build on this one; the clone gets the
		// given name in place of Unity's default name with a clone suffix.
		GameObject go = GameObject.Instantiate (Resources.Load<GameObject> (PREFAB_BASE_PATH + path)) as GameObject;
		go.name = name;
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (string path, string name, Transform parent)
	{
		GameObject go = InstantiatePrefab (path, name);
		// Passing false keeps the prefab's local position, rotation and scale, so these become
		// relative to the new parent.
		go.transform.SetParent (parent, false);
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (string path, string name, Transform parent, bool worldPositionStays)
	{
		GameObject go = InstantiatePrefab (path, name);
		go.transform.SetParent (parent, worldPositionStays);
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (string path, string name, Transform parent, Vector3 worldPosition)
	{
		// Instantiated directly at the world position with identity rotation, then parented with
		// true so that it keeps this world position instead of the prefab's own values.
		GameObject go = GameObject.Instantiate (Resources.Load<GameObject> (PREFAB_BASE_PATH + path), worldPosition, Quaternion.identity) as GameObject;
		go.name = name;

		go.transform.SetParent (parent, true);
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (string path, string name, Transform parent, bool worldPositionStays, int siblingIndex)
	{
		GameObject go = InstantiatePrefab (path, name, parent, worldPositionStays);
		// Applied after parenting, because the index orders the object among the new parent's
		// children.
		go.transform.SetSiblingIndex (siblingIndex);
		
		return go;
	}

	/// <summary>
	/// These overloads mirror the string-path ones but take an already loaded prefab, so no
	/// Resources lookup happens.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, string name)
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		go.name = name;
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (GameObject prefab, string name, Transform parent)
	{
		GameObject go = InstantiatePrefab (prefab, name);
		go.transform.SetParent (parent, false);
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (GameObject prefab, string name, Transform parent, bool worldPositionStays)
	{
		GameObject go = InstantiatePrefab (prefab, name);
		go.transform.SetParent (parent, worldPositionStays);
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (GameObject prefab, string name, Transform parent, Vector3 worldPosition)
	{
		GameObject go = GameObject.Instantiate (prefab, worldPosition, Quaternion.identity) as GameObject;
		go.name = name;

		go.transform.SetParent (parent, true);
		
		return go;
	}
	
	public static GameObject InstantiatePrefab (GameObject prefab, string name, Transform parent, bool worldPositionStays, int siblingIndex)
	{
		GameObject go = InstantiatePrefab (prefab, name, parent, worldPositionStays);
		go.transform.SetSiblingIndex (siblingIndex);
		
		return go;
	}

	// instantiate with type
	// NOTE: this assumes that the component that you're trying to attach to the prefab is on the root GameObject of the prefab
	// Also note - the default prefab base path will be used - "Prefabs/"
	public static T InstantiatePrefab<T> (string path, string name)
	{
		// Only the root object of the clone is searched; if T is not there, the clone still stays
		// in the scene while no component is returned.
		GameObject go = GameObject.Instantiate (Resources.Load<GameObject> (PREFAB_BASE_PATH + path)) as GameObject;
		go.name = name;

		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (string path, string name, Transform parent)
	{
		GameObject go = InstantiatePrefab (path, name);
		go.transform.SetParent (parent, false);
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (string path, string name, Transform parent, bool worldPositionStays)
	{
		GameObject go = InstantiatePrefab (path, name);
		go.transform.SetParent (parent, worldPositionStays);
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (string path, string name, Transform parent, Vector3 worldPosition)
	{
		GameObject go = GameObject.Instantiate (Resources.Load<GameObject> (PREFAB_BASE_PATH + path), worldPosition, Quaternion.identity) as GameObject;
		go.name = name;

		go.transform.SetParent (parent, true);
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (string path, string name, Transform parent, bool worldPositionStays, int siblingIndex)
	{
		GameObject go = InstantiatePrefab (path, name, parent, worldPositionStays);
		go.transform.SetSiblingIndex (siblingIndex);
		
		return go.GetComponent<T> ();
	}

	public static T InstantiatePrefab<T>(GameObject prefab, string name)
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		go.name = name;
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (GameObject prefab, string name, Transform parent)
	{
		GameObject go = InstantiatePrefab (prefab, name);
		go.transform.SetParent (parent, false);
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (GameObject prefab, string name, Transform parent, bool worldPositionStays)
	{
		GameObject go = InstantiatePrefab (prefab, name);
		go.transform.SetParent (parent, worldPositionStays);
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (GameObject prefab, string name, Transform parent, Vector3 worldPosition)
	{
		GameObject go = GameObject.Instantiate (prefab, worldPosition, Quaternion.identity) as GameObject;
		go.name = name;

		go.transform.SetParent (parent, true);
		
		return go.GetComponent<T> ();
	}
	
	public static T InstantiatePrefab<T> (GameObject prefab, string name, Transform parent, bool worldPositionStays, int siblingIndex)
	{
		GameObject go = InstantiatePrefab (prefab, name, parent, worldPositionStays);
		go.transform.SetSiblingIndex (siblingIndex);
		
		return go.GetComponent<T> ();
	}
	
	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so the children remain in the hierarchy
	/// while this loop enumerates them and stay visible to other code until then.
	/// </summary>
	public static void DestroyGameObjectChildren (Transform go)
	{
		foreach (Transform child in go) {
			UnityEngine.GameObject.Destroy (child.gameObject);
		}
	}
	
	// given a gameobject we're currently on, return the first available gameobject that's a child of a parent with a Unity canvas component
	public static GameObject GetParentCanvasGameObject (this GameObject go)
	{
		// The walk starts from the parent, so a Canvas on go itself is ignored; the result is the
		// nearest ancestor that has a Canvas, not a child of that ancestor.
		Transform parentTransform = go.transform.parent;
		
		while (parentTransform != null && parentTransform.GetComponent<Canvas> () == null)
			parentTransform = parentTransform.parent;
		
		return parentTransform.gameObject;
	}

	//Returns the prefab suffix used for an element's mini cards.
	public static string GetPrefabSuffixForElement (SMElement element)
	{
		// Ids other than the five listed yield an empty string; for example "element_volt" gives
		// "Volt".
		string elementSuffix = string.Empty;
		
		switch (element.Id) {
		case "element_earth":
			elementSuffix = "Earth";
			break;
		
		case "element_plant":
			elementSuffix = "Plant";
			break;
		
		case "element_volt":
			elementSuffix = "Volt";
			break;
		
		case "element_water":
			elementSuffix = "Water";
			break;
		
		case "element_fire":
			elementSuffix = "Fire";
			break;
		}
		
		return elementSuffix;
	}
}
