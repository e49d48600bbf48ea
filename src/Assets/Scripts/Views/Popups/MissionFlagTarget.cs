/*
 * Holds a mission and its flag for lookup, and SetStatus shows exactly one of two icons, complete
 * or incomplete.
 */
using UnityEngine;

public class MissionFlagTarget : MonoBehaviour
{
    public MissionData MissionData { get; set; }
    public MissionFlag Flag { get; set; }

    [SerializeField]
    private GameObject incompleteIcon = null;
    [SerializeField]
    private GameObject completeIcon = null;

    public void SetStatus(bool isComplete)
    {
        incompleteIcon.SetActive(!isComplete);
        completeIcon.SetActive(isComplete);
    }
}
