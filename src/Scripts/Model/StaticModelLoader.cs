using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Builds the static model objects from the static model data: a JSON object that maps each class name
/// (SMOutlaw, SMMission, ...) to a list of objects whose keys are that class's field names.
/// A plain field takes the value converted to the field's type. A field whose name starts with '_' and
/// whose type is a static model class (or an array of one) holds an id (or a list of ids); once every
/// object is built it gets the object of that class with that id.
/// </summary>
public static class StaticModelLoader
{
	private class Reference
	{
		public object Target;
		public FieldInfo Field;
		public object Value;
	}

	////////////////////
	// LOAD METHODS
	////////////////////

	/// <summary>
	/// Builds every object of the data. Returns, for each class, a Dictionary&lt;string, T&gt; of its objects by id.
	/// Keys that name no field of the class are skipped. Throws a FormatException for an unknown class
	/// or an id that names no object.
	/// </summary>
	public static Dictionary<Type, IDictionary> Load(Dictionary<string, object> data)
	{
		Dictionary<Type, IDictionary> tables = new Dictionary<Type, IDictionary>();
		List<Reference> references = new List<Reference>();

		foreach (KeyValuePair<string, object> classEntry in data)
		{
			Type type = typeof(IStaticModel).Assembly.GetType(classEntry.Key);

			if (type == null || !typeof(IStaticModel).IsAssignableFrom(type))
			{
				throw new FormatException(string.Format("Unknown static model class: {0}", classEntry.Key));
			}

			IDictionary table = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), type));

			foreach (object item in (List<object>)classEntry.Value)
			{
				IStaticModel model = (IStaticModel)Activator.CreateInstance(type);
				StaticModelLoader.SetFields(model, (Dictionary<string, object>)item, references);
				table.Add(model.Id, model);
			}

			tables.Add(type, table);
		}

		foreach (Reference reference in references)
		{
			reference.Field.SetValue(reference.Target, StaticModelLoader.Resolve(tables, reference.Field.FieldType, reference.Value));
		}

		return tables;
	}

	private static void SetFields(IStaticModel model, Dictionary<string, object> data, List<Reference> references)
	{
		Type type = model.GetType();

		foreach (KeyValuePair<string, object> entry in data)
		{
			FieldInfo field = type.GetField(entry.Key);

			if (field == null || entry.Value == null)
			{
				continue;
			}

			Type valueType = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;

			if (field.Name.StartsWith("_") && typeof(IStaticModel).IsAssignableFrom(valueType))
			{
				references.Add(new Reference { Target = model, Field = field, Value = entry.Value });
			}
			else
			{
				field.SetValue(model, StaticModelLoader.ConvertValue(entry.Value, field.FieldType));
			}
		}
	}

	////////////////////
	// CONVERSION METHODS
	////////////////////

	/// <summary>
	/// Converts a value read by MiniJSON (long, double, bool, string, List&lt;object&gt;) to the given
	/// field type: a number, bool, string, enum (by name) or an array of these.
	/// </summary>
	public static object ConvertValue(object value, Type type)
	{
		if (type.IsArray)
		{
			List<object> list = (List<object>)value;
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, list.Count);

			for (int i = 0; i < list.Count; i++)
			{
				array.SetValue(StaticModelLoader.ConvertValue(list[i], elementType), i);
			}

			return array;
		}

		if (type.IsEnum)
		{
			return Enum.Parse(type, (string)value);
		}

		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	private static object Resolve(Dictionary<Type, IDictionary> tables, Type type, object value)
	{
		if (type.IsArray)
		{
			List<object> ids = (List<object>)value;
			Type elementType = type.GetElementType();
			Array array = Array.CreateInstance(elementType, ids.Count);

			for (int i = 0; i < ids.Count; i++)
			{
				array.SetValue(StaticModelLoader.Find(tables, elementType, (string)ids[i]), i);
			}

			return array;
		}

		return StaticModelLoader.Find(tables, type, (string)value);
	}

	private static object Find(Dictionary<Type, IDictionary> tables, Type type, string id)
	{
		IDictionary table;

		if (!tables.TryGetValue(type, out table) || !table.Contains(id))
		{
			throw new FormatException(string.Format("No {0} with id {1}", type.Name, id));
		}

		return table[id];
	}
}
