// What the absent prefabs and scenes hold that the game's code reads, from the game's Resources/Prefabs.json: the components
// a prefab's root carries (by Resources path) and its children (by that path and theirs below the root), the values a
// component type's placeholders get, and the objects a scene holds.
// A number sets a number, a name an enum value, a component on the object at that path below the root, or the asset at that
// Resources path, a list of numbers a vector, a list of names an array of placeholders with those names, a list of objects
// a list of serializable class instances with those values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
	internal static class PrefabData
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static Dictionary<string, object> data;
		private static Dictionary<string, Type> componentTypes;

		private static Dictionary<string, object> Section(string name)
		{
			if (data == null)
			{
				string file = Path.Combine(Resources.Folder, "Prefabs.json");
				data = File.Exists(file) ? (Dictionary<string, object>)MiniJSON.Json.Deserialize(File.ReadAllText(file)) : new Dictionary<string, object>();
			}
			object section;
			return data.TryGetValue(name, out section) ? (Dictionary<string, object>)section : new Dictionary<string, object>();
		}

		/// Adds the components the prefab at the Resources path carries, with their values, and those of its children.
		internal static void ApplyPrefab(GameObject prefab, string path)
		{
			foreach (KeyValuePair<string, object> entry in Section("prefabs"))
			{
				if (entry.Key == path)
				{
					AddComponents(prefab, (Dictionary<string, object>)entry.Value);
				}
				else if (entry.Key.StartsWith(path + "/"))
				{
					AddComponents(prefab.transform.Find(entry.Key.Substring(path.Length + 1)).gameObject, (Dictionary<string, object>)entry.Value);
				}
			}
		}

		/// Sets the values that every placeholder's component of this type holds.
		internal static void ApplyComponent(Component component)
		{
			object values;
			if (Section("components").TryGetValue(component.GetType().Name, out values))
			{
				SetValues(component, (Dictionary<string, object>)values);
			}
		}

		/// Builds the objects the scene holds beside its root, each path a root object and its children.
		internal static void BuildScene(string sceneName)
		{
			object objects;
			if (!Section("scenes").TryGetValue(sceneName, out objects))
			{
				return;
			}
			foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)objects)
			{
				string[] parts = entry.Key.Split(new char[] { '/' }, 2);
				GameObject go = Engine.CreatePlaceholder(parts[0], false, null, 0);
				if (parts.Length > 1)
				{
					go = go.transform.Find(parts[1]).gameObject;
				}
				AddComponents(go, (Dictionary<string, object>)entry.Value);
			}
		}

		private static void AddComponents(GameObject go, Dictionary<string, object> components)
		{
			foreach (KeyValuePair<string, object> entry in components)
			{
				Type type = ComponentType(entry.Key);
				Component component = type == typeof(RectTransform) ? go.transform : go.GetComponent(type);
				SetValues(component, (Dictionary<string, object>)entry.Value);
			}
		}

		private static void SetValues(Component component, Dictionary<string, object> values)
		{
			SetValues(component, values, component.gameObject);
		}

		private static void SetValues(object target, Dictionary<string, object> values, GameObject owner)
		{
			foreach (KeyValuePair<string, object> entry in values)
			{
				FieldInfo field = null;
				for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
				{
					field = t.GetField(entry.Key, Members);
				}
				if (field != null)
				{
					field.SetValue(target, Value(entry.Value, field.FieldType, owner));
				}
				else
				{
					PropertyInfo property = target.GetType().GetProperty(entry.Key);
					property.SetValue(target, Value(entry.Value, property.PropertyType, owner));
				}
			}
		}

		private static object Value(object value, Type type, GameObject owner)
		{
			List<object> list = value as List<object>;
			if (list == null)
			{
				if (type.IsEnum)
				{
					return Enum.Parse(type, (string)value);
				}
				if (typeof(Component).IsAssignableFrom(type))
				{
					return owner.transform.root.Find((string)value).GetComponent(type);
				}
				if (typeof(Object).IsAssignableFrom(type))
				{
					return Resources.Load((string)value, type);
				}
				return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (type == typeof(Vector2))
			{
				return new Vector2(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]));
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList items = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					object instance = Activator.CreateInstance(type.GetGenericArguments()[0]);
					SetValues(instance, (Dictionary<string, object>)item, owner);
					items.Add(instance);
				}
				return items;
			}
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				string name = (string)list[i];
				if (typeof(Component).IsAssignableFrom(elementType))
				{
					array.SetValue(Engine.CreatePlaceholder(name, owner.isAsset, owner.transform, owner.placeholderDepth + 1).GetComponent(elementType), i);
				}
				else
				{
					Object asset = (Object)Activator.CreateInstance(elementType, true);
					asset.name = name;
					array.SetValue(asset, i);
				}
			}
			return array;
		}

		/// A component type by its class name, from the engine's and the game's assemblies (those loaded beside the engine).
		private static Type ComponentType(string name)
		{
			if (componentTypes == null)
			{
				componentTypes = new Dictionary<string, Type>();
				Assembly engine = typeof(Component).Assembly;
				foreach (Assembly assembly in AssemblyLoadContext.GetLoadContext(engine).Assemblies)
				{
					if (assembly != engine && Array.Find(assembly.GetReferencedAssemblies(), a => a.Name == engine.GetName().Name) == null)
					{
						continue;
					}
					foreach (Type type in assembly.GetTypes())
					{
						if (typeof(Component).IsAssignableFrom(type) && !componentTypes.ContainsKey(type.Name))
						{
							componentTypes[type.Name] = type;
						}
					}
				}
			}
			return componentTypes[name];
		}
	}
}
