/*
 * Adds Dictionary extensions that check whether all given keys exist, whether they exist with
 * non-null values, and a typed lookup for string-to-object dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DictionaryExtensions {
	
	/// <summary>
	/// With no keys passed, the loop never runs and the method returns true.
	/// </summary>
	public static bool ContainsKeys<TKey, TValue>( this Dictionary<TKey, TValue> dict, params TKey[] keys ) {
		foreach (TKey key in keys) {
			if(!dict.ContainsKey(key)){
				return false;
			}
		}

		return true;
	}

	public static bool ValuesNotNull<TKey, TValue>( this Dictionary<TKey, TValue> dict, params TKey[] keys ) {
		foreach (TKey key in keys) {
			if (!dict.ContainsKey(key)){
				return false;
			}

			if(dict[key] == null){
				return false;
			}
		}
		
		return true;
	}

    /// <summary>
    /// The 'is' test fails for a stored null or a different boxed type. For example, a boxed int 5
    /// read as long returns false and leaves output at its default.
    /// </summary>
    public static bool TryGetValue<TReturn>(this Dictionary<string, object> dict, string key, out TReturn output)
    {
        output = default(TReturn);

        object val;
        var containsKey = dict.TryGetValue(key, out val);
        if (!containsKey)
        {
            return false;
        }

        if (!(val is TReturn))
        {
            return false;
        }

        output = (TReturn)val;

        return true;
    }
}
