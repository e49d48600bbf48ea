/*
 * Content item that pops in on Awake and shows a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class MachineCanContentView : MonoBehaviour
{
	[SerializeField]
	private	Image						icon;
	
	[SerializeField]
	private Text						label;

	void Awake()
	{
		// Animates the scale from zero up to the current scale over 0.3 seconds, with a back-out
		// ease that overshoots slightly before settling.
		gameObject.transform.scaleFrom(0.3f, Vector3.zero).easeType = GoEaseType.BackOut;
	}
	
	public void SetLabel(string content)
    {
	    label.text = content;
    }
}
