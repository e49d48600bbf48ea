using UnityEngine;
using UnityEngine.UI;

public class FatalErrorPopUpView : MonoBehaviour
{
	public Text textContent;

	/// <summary>
	/// Set only by Init; null until Init is called.
	/// </summary>
	public string Id { get; private set; }

	/// <summary>
	/// Initialise the pop up.
	/// </summary>
	/// <param name='id'>
	/// ID string of the pop up.
	/// </param>
	/// <param name='contentText'>
	/// Text to show in the pop-up content area.
	/// </param>
	public void Init(string id, string contentText)
	{
		Id = id;
		textContent.text = contentText;
	}
}
