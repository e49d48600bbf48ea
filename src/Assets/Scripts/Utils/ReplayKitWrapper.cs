/*
 * Exposes recording controls that do nothing and queries that report false; only Close acts,
 * hiding the serialized GUI object.
 */
using UnityEngine;

public class ReplayKitWrapper : MonoBehaviour {
    [SerializeField]
    private GameObject _GUI;

    public void ToggleRecord()
    {

    }

    public bool IsRecording()
    {
        return false;
    }

    public void ShowVideoReplayPanel()
    {
        
    }

    public bool IsVideoAvailable()
    {
        return false;
    }

    public void StartRecording()
    {
        
    }

    public void StopRecording()
    {
        
    }

    public void Close()
    {
        // Assumes _GUI was assigned in the inspector.
        _GUI.SetActive(false);
    }
}
