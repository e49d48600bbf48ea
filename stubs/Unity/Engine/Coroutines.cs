// Stand-ins for Unity's coroutine handles and yield instructions, stepped by Engine.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal System.Collections.IEnumerator routine;
		internal string methodName;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float waitTime;

		public WaitForSecondsRealtime(float time)
		{
			this.waitTime = time;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		/// <summary>
		/// Defaults to false in this stub, whereas a new load operation in Unity starts with it
		/// true.
		/// </summary>
		public bool allowSceneActivation { get; set; }
	}
}
