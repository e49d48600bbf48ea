// Opencoding debug console: visibility flag and running a typed command line against the registered commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Opencoding.CommandHandlerSystem;

namespace Opencoding.Console
{
	/// <summary>
	/// RunCommand splits the line on unquoted whitespace and looks up the first word in the
	/// CommandHandlers table, ignoring case. It checks the word count against the method's required
	/// and optional parameters and converts each word with TryConvert, which takes string, enum
	/// (ignoring case), bool, int, long, float or double in the invariant culture. Missing trailing
	/// arguments get their defaults, then the static method is invoked. An empty line returns false
	/// silently; every other failure, including an exception from the command, is logged and
	/// returns false.
	/// </summary>
	public static class DebugConsole
	{
		public static bool IsVisible { get; set; }

		// Runs "Name arg1 arg2" (double quotes group an argument); says what is wrong when it cannot run.
		public static bool RunCommand(string line)
		{
			List<string> words = Split(line);
			if (words.Count == 0)
			{
				return false;
			}

			string name = words[0];
			MethodInfo method = CommandHandlers.Find(name);
			if (method == null)
			{
				UnityEngine.Debug.Log("Unknown command: " + name);
				return false;
			}

			ParameterInfo[] parameters = method.GetParameters();
			int given = words.Count - 1;
			int required = 0;
			foreach (ParameterInfo parameter in parameters)
			{
				if (!parameter.HasDefaultValue)
				{
					required++;
				}
			}
			if (given < required || given > parameters.Length)
			{
				UnityEngine.Debug.Log(string.Format("Wrong argument count for {0}: expected {1}, got {2}", method.Name, Expected(required, parameters.Length), given));
				return false;
			}

			object[] arguments = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				if (i >= given)
				{
					arguments[i] = parameters[i].DefaultValue;
					continue;
				}
				if (!TryConvert(words[i + 1], parameters[i].ParameterType, out arguments[i]))
				{
					UnityEngine.Debug.Log(string.Format("Bad argument \"{0}\" for {1}: {2} must be {3}", words[i + 1], method.Name, parameters[i].Name, parameters[i].ParameterType.Name));
					return false;
				}
			}

			try
			{
				method.Invoke(null, arguments);
			}
			catch (TargetInvocationException e)
			{
				UnityEngine.Debug.LogException(e.InnerException);
				return false;
			}
			return true;
		}

		private static string Expected(int required, int total)
		{
			return required == total ? required.ToString(CultureInfo.InvariantCulture) : string.Format("{0} to {1}", required, total);
		}

		private static bool TryConvert(string text, Type type, out object value)
		{
			value = null;
			if (type == typeof(string))
			{
				value = text;
				return true;
			}
			if (type.IsEnum)
			{
				object parsed;
				if (Enum.TryParse(type, text, true, out parsed))
				{
					value = parsed;
					return true;
				}
				return false;
			}
			if (type == typeof(bool))
			{
				bool b;
				if (bool.TryParse(text, out b))
				{
					value = b;
					return true;
				}
				return false;
			}
			if (type == typeof(int))
			{
				int i;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					value = i;
					return true;
				}
				return false;
			}
			if (type == typeof(long))
			{
				long l;
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				{
					value = l;
					return true;
				}
				return false;
			}
			if (type == typeof(float))
			{
				float f;
				if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				{
					value = f;
					return true;
				}
				return false;
			}
			if (type == typeof(double))
			{
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					value = d;
					return true;
				}
				return false;
			}
			return false;
		}

		private static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			if (line == null)
			{
				return words;
			}

			StringBuilder word = new StringBuilder();
			bool quoted = false;
			bool started = false;
			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					started = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (started)
					{
						words.Add(word.ToString());
						word.Clear();
						started = false;
					}
				}
				else
				{
					word.Append(c);
					started = true;
				}
			}
			if (started)
			{
				words.Add(word.ToString());
			}
			return words;
		}
	}
}
