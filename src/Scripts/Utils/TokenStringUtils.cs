/*
 * Decodes Base64 to UTF-8 text, formats up to three arguments, optionally with a localised format,
 * and dumps string dictionaries.
 */
using System.Collections.Generic;

public class TokenStringUtils {
    public static string Base64Decode(string base64EncodedData) {
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }

    public static string FormatWithLocaleId(string localeId, object obj0, object obj1 = null, object obj2 = null) {
        // The format string comes from LocalisationManager, keyed by localeId.
        var format = LocalisationManager.Get(localeId);
        return Format(format, obj0, obj1, obj2);
    }

    /// <summary>
    /// Picks the string.Format overload from which arguments are non-null; if obj1 is null, obj2 is
    /// ignored even when it is set.
    /// </summary>
    public static string Format(string format, object obj0, object obj1 = null, object obj2 = null) {
        string value;
        if (obj1 != null) {
            if (obj2 != null) {
                value = string.Format(format, obj0, obj1, obj2);
            } else {
                value = string.Format(format, obj0, obj1);
            }
        } else {
            value = string.Format(format, obj0);
        }

        return value;
    }
    
    /// <summary>
    /// Each pair becomes "key: value, ", trailing separator included, so {a:1} gives "a: 1, " and
    /// an empty dictionary gives an empty string.
    /// </summary>
    public static string GetStringDictionaryString(Dictionary<string, string> dictionary) {
        var builder = string.Empty;

        foreach (var key in dictionary.Keys) {
            builder += string.Format("{0}: {1}, ", key, dictionary[key]);
        }
        
        return builder;
    }
}
