/*
 * Reads and writes members through reflection. One helper follows dotted paths of public instance
 * properties or fields, giving null when any step is missing or null. The others resolve a type by
 * name and call a public static method, or read or write a public static property, falling back to
 * a field when no property is found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class TokenReflectionUtils {

	/// <summary>
	/// For "a.b", the helper reads member a from obj, then member b from that result. A property is
	/// preferred over a field with the same name.
	/// </summary>
	public static object GetPropertyOrFieldFromPath(object obj, string propPath) {
		
		string[] properties = propPath.Split(new char[] {'.'});
		object currentObj = obj;
		
		foreach(string currentPath in properties) {
			
			if(currentObj == null) {
				
				return null;
				
			}
			
			Type type = currentObj.GetType();
			PropertyInfo propertyInfo = type.GetProperty(currentPath);
			
			if(propertyInfo == null) {
				
				FieldInfo fieldInfo = type.GetField(currentPath);
				
				if(fieldInfo == null) {
					
					return null;
					
				}
				
				if(fieldInfo != null) {
					
					currentObj = fieldInfo.GetValue(currentObj);
					
				}
				
			} else {
				
				// Invokes the public getter; a property without one would give a null getter here.
				currentObj = propertyInfo.GetGetMethod().Invoke(currentObj, null);
				
			}
			
		}
		
		return currentObj;
		
	}

	/// <summary>
	/// Null arguments are dropped before the call, so a null cannot be passed, and a null earlier
	/// in the list shifts later values left: (null, 5) invokes the method with the single argument
	/// 5.
	/// </summary>
	public static object CallStaticClassMethod(string className, string methodName, object value0 = null, object value1 = null, object value2 = null) {

		List<object> paramsToPass = new List<object>();

		if (value0 != null) {

			paramsToPass.Add(value0);

		}

		if (value1 != null) {

			paramsToPass.Add(value1);

		}

		if (value2 != null) {

			paramsToPass.Add(value2);

		}

		// Type.GetType resolves short names only for types in the calling assembly or mscorlib;
		// other types need an assembly-qualified name.
		Type obtainedType = Type.GetType(className);
		// Looking the method up by name alone throws AmbiguousMatchException if the name has
		// overloads.
		MethodInfo methodInfo = obtainedType.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
		object result = methodInfo.Invoke(null, paramsToPass.ToArray());

		return result;
	}

	/// <summary>
	/// Tries a public static property first, then a public static field with the same name.
	/// </summary>
	public static void SetStaticClassProperty(string className, string propertyName, object value) {
		
		Type obtainedType = Type.GetType(className);
		PropertyInfo propertyInfo = obtainedType.GetProperty(propertyName, BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public);
		
		if (propertyInfo != null) {
			
			propertyInfo.SetValue(null, value, null);
			
		} else {
			
			FieldInfo fieldInfo = obtainedType.GetField(propertyName, BindingFlags.GetField | BindingFlags.Static | BindingFlags.Public);
			fieldInfo.SetValue(null, value);
			
		}
		
	}

	/// <summary>
	/// Uses the same property-then-field lookup as the setter.
	/// </summary>
	public static object GetStaticClassProperty(string className, string propertyName) {
		
		Type obtainedType = Type.GetType(className);
		PropertyInfo propertyInfo = obtainedType.GetProperty(propertyName, BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public);
		
		if (propertyInfo != null) {
			
			return propertyInfo.GetValue(null, null);
			
		} else {
			
			FieldInfo fieldInfo = obtainedType.GetField(propertyName, BindingFlags.GetField | BindingFlags.Static | BindingFlags.Public);
			return fieldInfo.GetValue(null);
		}
		
	}
}
