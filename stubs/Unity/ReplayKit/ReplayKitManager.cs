// Stand-in for the ReplayKit plug-in's manager (iOS screen recording): the object named ReplayKitManager that the native side
// sends its messages to, kept across scenes as the plug-in's prefab in the first scene is; nothing is ever recorded, so the
// messages change nothing.
using UnityEngine;

public class ReplayKitManager : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	// The native preview screen was closed.
	public void previewControllerFinished(string json)
	{
	}
}
