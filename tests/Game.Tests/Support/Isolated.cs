using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>
/// Runs a test body in a fresh load context, so the game's statics (App, AppModel, EventManager, ...) start anew each time.
/// </summary>
public static class Isolated
{
	private class FreshContext : AssemblyLoadContext
	{
		/// <summary>
		/// Collectible, so Unload can free the context and its statics.
		/// </summary>
		public FreshContext() : base("test", true)
		{
		}

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			// xunit and assemblies not beside the tests resolve in the default context, so
			// assertion exceptions are the runner's own types.
			if (name.Name.StartsWith("xunit") || !File.Exists(path))
			{
				return null;
			}
			return this.LoadFromAssemblyPath(path);
		}
	}

	public static void Run(Type type, string method)
	{
		FreshContext context = new FreshContext();
		try
		{
			// The test assembly loaded anew, so the body runs against fresh copies of the game's
			// statics.
			Assembly tests = context.LoadFromAssemblyPath(type.Assembly.Location);
			// Looked up by name in the fresh assembly; the passed type belongs to the default
			// context and would share its statics.
			MethodInfo body = tests.GetType(type.FullName).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			// Types named at run time (the persistent model's BinaryFormatter) resolve in the fresh context too.
			using (context.EnterContextualReflection())
			{
				body.Invoke(null, null);
			}
		}
		catch (TargetInvocationException e)
		{
			// Unwraps the reflection wrapper, keeping the original stack, so xunit reports the
			// assertion itself.
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			// Unloaded in finally, so a failing body still frees the context.
			context.Unload();
		}
	}
}
