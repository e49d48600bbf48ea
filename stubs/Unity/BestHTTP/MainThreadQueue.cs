// BestHTTP's hand-over to the main thread: results finished on background tasks run during Engine.BeforeUpdate.
using System;
using System.Collections.Concurrent;

namespace BestHTTP
{
	internal static class MainThreadQueue
	{
		private static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

		static MainThreadQueue()
		{
			UnityEngine.Engine.BeforeUpdate += RunPending;
		}

		public static void Post(Action action)
		{
			pending.Enqueue(action);
		}

		// Runs what was queued before this frame; a failing callback is logged and the rest still run.
		private static void RunPending()
		{
			int count = pending.Count;
			Action action;
			while (count-- > 0 && pending.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
		}
	}
}
