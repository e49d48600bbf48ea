// Opencoding console command registry: the [CommandHandler] attribute and the table of registered static methods.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Opencoding.CommandHandlerSystem
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandHandlerAttribute : Attribute
	{
	}

	public static class CommandHandlers
	{
		private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

		// Registers every static method of the type that carries [CommandHandler], under the method's name.
		public static void RegisterCommandHandlers(Type type)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.IsDefined(typeof(CommandHandlerAttribute), false))
				{
					commands[method.Name] = method;
				}
			}
		}

		internal static MethodInfo Find(string name)
		{
			MethodInfo method;
			commands.TryGetValue(name, out method);
			return method;
		}
	}
}
