/*
 * A mission list entry that shows a name, an energy cost and a difficulty dial. It is clickable
 * only when the mission is available to the user, and it reports its mission id through OnPress
 * when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SharedMissionView : MonoBehaviour
{
	/// <summary>
	/// Fill amounts are indexed by difficulty minus one, so difficulty must be 1 to 11. Difficulty
	/// 3 fills the dial to 0.329, and a value outside 1 to 11 throws IndexOutOfRangeException in
	/// Init.
	/// </summary>
	private static readonly float[] DIFFICULTY_DIAL_POSITIONS = {
		0.153f,
		0.237f,
		0.329f,
		0.413f,
		0.489f,
		0.550f,
		0.627f,
		0.703f,
		0.778f,
		0.839f,
		1.0f
	};
	
	public Text textName;
	public Text textEnergy;
	public Image difficultyDial;

	public Action<string> OnPress;

	private bool isAvailableToUser;
	private string missionId;
	
	/// <summary>
	/// Reapplies the stored availability each time the entry is enabled.
	/// </summary>
	private void OnEnable()
	{
		GetComponent<Button>().interactable = isAvailableToUser;
	}
	
	public void Init(string name, int energy, int difficulty, bool isAvailableToUser, string missionId)
	{
		this.missionId = missionId;
		textName.text = name;
		textEnergy.text = energy.ToString();
		difficultyDial.fillAmount = DIFFICULTY_DIAL_POSITIONS[difficulty - 1];
		this.isAvailableToUser = isAvailableToUser;
		GetComponent<Button>().interactable = isAvailableToUser;
	}
	
	public void OnPointerClick()
	{
		if(OnPress != null)
		{
			OnPress(missionId);
		}
	}
}
