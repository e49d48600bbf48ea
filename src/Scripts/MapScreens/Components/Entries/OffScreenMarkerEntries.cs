using UnityEngine;

/// <summary>
/// WarMapOffScreenMarkerEntry contains specific data to War off screen markers, which specify ScrollTargetTransform, FrustumTestTransform, Collider
/// </summary>
public class WarMapOffScreenMarkerEntry : MapOffScreenMarkerEntry 
{
	public WarMapOffScreenMarkerEntry( Transform scrollTargetTransform, Collider targetCollider )
	{
        ScrollTargetTransform = scrollTargetTransform;
        // War markers test visibility on the same transform they scroll to, and use the collider
        // bounds as the target.
        FrustumTestTransform = scrollTargetTransform;
        TargetCollider = targetCollider;
        PrefabPath = "Area/WarMissionOffScreenMarker";
        
        // Bounds targets go with a TargetCollider; mission entries leave it null.
        TargetType = MapOffScreenMarkerTargetType.Bounds;
        Type = MapOffScreenMarkerType.War;
	}
}

/// <summary>
/// MissionMapOffScreenMarkerEntry contains specific data to current mission off screen markers, which specify ScrollTargetTransform, FrustumTestTransform
/// </summary>
public class MissionMapOffScreenMarkerEntry : MapOffScreenMarkerEntry 
{
	public MissionMapOffScreenMarkerEntry( Transform scrollTargetTransform, Transform frustumTestTransform )
	{
        ScrollTargetTransform = scrollTargetTransform;
        // Matches AddMissionFlag: the region is the scroll target and the flag target is the
        // frustum test.
        FrustumTestTransform = frustumTestTransform;
        PrefabPath = "Area/CurrentMissionOffScreenMarker";

        TargetType = MapOffScreenMarkerTargetType.Point;
        Type = MapOffScreenMarkerType.CurrentMission;
	}
}
