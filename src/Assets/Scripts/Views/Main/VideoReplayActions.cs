/*
 * Button controller for video replay or recording actions. IsEnabled always returns false, so
 * Awake deactivates every instance.
 */
using UnityEngine;

public class VideoReplayActions : MonoBehaviour
{
	[SerializeField] private GameObject _RecordingButton;
	[SerializeField] private GameObject _StoppedButton;

    [SerializeField] private ACTION _Action;

	public enum ACTION
	{
		SHOW_VIDEO_REPLAY,
		TOGGLE_RECORD
	}

    public void Awake()
    {
        if (!IsEnabled())
        {
            gameObject.SetActive(false);
        }
    }
	
	void Update ()
	{
		
	}

    public void OnAction()
    {

    }

	private bool IsEnabled()
	{
		return false;
	}
}
