using UnityEngine;

/// <summary>
/// MapOffScreenMarkerEntry contains map off screen marker specific common data,
/// which along with the other data in OffScreenMarkerEntries.cs, the set can be used to deal
/// with off screen markers, showing tweening arrow buttons encouraging clicks.
/// </summary>
public class MapOffScreenMarkerEntry
{
    /// <summary>
    /// These two fields are the only mutable state. Everything else is fixed by subclass
    /// constructors through the protected setters.
    /// </summary>
    public bool isOffScreen = false;
    public MapOffScreenState offScreenState;

    public string PrefabPath { get; protected set; }
    public MapOffScreenMarkerTargetType TargetType { get; protected set; }
    public MapOffScreenMarkerType Type { get; protected set; }

    public Transform FrustumTestTransform { get; protected set; }
    public Transform ScrollTargetTransform { get; protected set; }
    public Collider TargetCollider { get; protected set; }
}
