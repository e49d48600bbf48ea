/*
 * Represents one mission region on the scrolling map. SetMapCamera must come before Init, which
 * hands the camera to the region variant. SetCloud must come before the first Update. Init builds
 * the variant prefab chosen by the region data, fits the box collider to the variant's road and
 * applies the war icon flag. Each frame Update pins every spawned flag to its target and shows or
 * hides it by viewport height. It also tests the collider against the frustum so the variant can
 * take or return pooled flags, and it swaps flag layers against the cloud depth. The remaining
 * methods find flag targets by mission id to drive unlock and current-mission animations.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class MapMissionRegion : MonoBehaviour
{
    // Events
    public event Action OnDown;
    public event Action OnUp;

    // Private
    private MapRegionVariant mapRegionVariant;
    private Camera mapCamera;

    private GameObject completeIcon;
    private Plane[] mapCameraFrustumPlanes;

    private bool regionIsVisible = false;
    private MapCloudView mapCloudView;

    // Properties
    public BoxCollider BoxCollider { get; private set; }
    public MissionRegionData MissionRegionData { get; private set; }
    /// <summary>
    /// This is the collider's world-space depth along z, which Init sets from the variant's road
    /// length.
    /// </summary>
    public float RegionLength { get { return BoxCollider.bounds.size.z; } }

    void Awake()
    {
        BoxCollider = GetComponent<BoxCollider>();
    }

    void Update()
    {
        List<MissionFlagTarget> flagTargets = mapRegionVariant.flagTargets;
        
        if (flagTargets == null ) return;
        
        for (int i = 0, iLen = flagTargets.Count; i < iLen; i++)
        {
            MissionFlagTarget flagTarget = flagTargets[i];

            // A target holds a flag only while the variant is visible, because flags come from a
            // pool, so targets without one are skipped.
            if (flagTarget.Flag == null) continue;

            flagTarget.Flag.transform.position = flagTarget.transform.position;

            float flagViewportYPos = mapCamera.WorldToViewportPoint(flagTarget.transform.position).y;

            // Viewport y runs from 0 at the bottom of the view to 1 at the top. A flag at y 0.5 is
            // shown, and one at 1.2 or -0.1 is hidden. The else branch covers exactly the
            // remaining values.
            if (flagViewportYPos >= 0 && flagViewportYPos < 1)
            {
                flagTarget.Flag.Show();
            }
            else if ( flagViewportYPos < 0 || flagViewportYPos >= 1)
            {
                flagTarget.Flag.Hide();
            }
        }

        // The frustum planes are the ones handed to SetMapCamera. The variant acts only when this
        // result changes.
        regionIsVisible = GeometryUtility.TestPlanesAABB(mapCameraFrustumPlanes, BoxCollider.bounds);
        mapRegionVariant.SetVisibility(regionIsVisible);

        mapRegionVariant.UpdateFlagLayers(mapCloudView.transform.position.z);
    }

    void OnMouseDown()
    {
        if (OnDown != null)
            OnDown();
    }

    void OnMouseUp()
    {
       if (OnUp != null)
            OnUp();
    }

    public void SetMapCamera( Camera camera, Plane[] mapCameraFrustrumPlanes )
    {
        this.mapCamera = camera;
        this.mapCameraFrustumPlanes = mapCameraFrustrumPlanes;
    }

    public void Init( MissionRegionData missionRegionData, GameObjectPool roadTilePool, ComponentPool<MissionFlag> missionFlagPool )
    {
        MissionRegionData = missionRegionData;
        // The prefab path joins mission count, variant and side. For example, count 3 and variant
        // 1 give Area/RegionVariant_3_1_ followed by the side's text.
        string regionAssetPath = string.Format("Area/RegionVariant_{0}_{1}_{2}", missionRegionData.MissionCount, missionRegionData.Variant, missionRegionData.Side);

        mapRegionVariant = GameObjectUtils.InstantiatePrefab<MapRegionVariant>(regionAssetPath,
            regionAssetPath, transform);

        mapRegionVariant.transform.localPosition = Vector3.zero;
        mapRegionVariant.SetRegionName(LocalisationManager.Get(missionRegionData.MissionNameKey));
        mapRegionVariant.SetObjectPools(roadTilePool, missionFlagPool);
        // This passes whatever SetMapCamera stored earlier. If that call has not happened yet, the
        // variant gets null.
        mapRegionVariant.SetCamera(mapCamera);

        // Regions without a mission area hide their base, name and flag targets instead of loading
        // a base texture.
        if (missionRegionData.MissionArea != null)
        {
            mapRegionVariant.SetBase(missionRegionData.MissionArea._environment._areaType.Id);
        }
        else
        {
            mapRegionVariant.SetBlank();
        }

        Vector3 colliderSize = BoxCollider.size;
        colliderSize.z = mapRegionVariant.RoadLength;
        BoxCollider.size = colliderSize;

        // The centre is set at half the road length so the collider spans local z from 0 to
        // RoadLength. A 10-unit road gives a centre z of 5.
        BoxCollider.center = new Vector3(0, 0, mapRegionVariant.RoadLength / 2.0f);

        SetWarIconStatus();
    }

    /// <summary>
    /// Returns the region itself as the scroll target and the newly filled flag target as the point
    /// for frustum tests.
    /// </summary>
    public void AddMissionFlag( MissionData missionData, out Transform scrollTargetTransform, out Transform frustumTestTransform  )
    {
        frustumTestTransform = mapRegionVariant.AddMissionFlagData(missionData).transform;
        scrollTargetTransform = transform;
    }

    public void ShowWarOutlawIcon()
    {
        // The flag is stored on the region data first, and SetWarIconStatus then pushes it to the
        // variant.
        MissionRegionData.ShowWarOutlawIcon = true;
        SetWarIconStatus();
    }

    public void HideWarOutlawIcon()
    {
        MissionRegionData.ShowWarOutlawIcon = false;
        SetWarIconStatus();
    }

    public void SetCloud( MapCloudView mapCloudView )
    {
        this.mapCloudView = mapCloudView;
    }

    public void HighlightMissionFlag( string missionId )
    {
        mapRegionVariant.HighlightMissionFlag( missionId );
    }

    public void UnlockNewMission( string furthestMissionId )
    {
        // When no target matches, the completion event is still dispatched so listeners still
        // receive it.
        MissionFlagTarget newMissionFlagTarget = mapRegionVariant.flagTargets.FirstOrDefault(f => f.MissionData.Mission.Id == furthestMissionId);

        if (newMissionFlagTarget == null)
        {
            LogUtils.Log("MapMissionRegion.UnlockNewMission A", Color.magenta, LogUtils.Categories.GENERAL);

            Debug.LogWarning(string.Format("Unable to unlock new mission {0}", furthestMissionId));
            EventManager.DispatchEvent(this, "AreaViewEvent.NEW_MISSION_UNLOCK_ANIMATION_COMPLETE", null);
            return;
        }

        // The unlock and the completion event run one second later, in that order.
        CoroutineManager.Instance.DelayCall(() =>
        {
            LogUtils.Log("MapMissionRegion.UnlockNewMission B", Color.magenta, LogUtils.Categories.GENERAL);

            newMissionFlagTarget.Flag.Unlock();
            EventManager.DispatchEvent(this, "AreaViewEvent.NEW_MISSION_UNLOCK_ANIMATION_COMPLETE", null);

        }, 1f);

    }

    public void DeactivatePreviousMission( string previousFurthestMissionId )
    {
        // This uses the same id lookup as UnlockNewMission. A missing target or flag only logs a
        // warning.
        MissionFlagTarget previousMissionFlagTarget = mapRegionVariant.flagTargets.FirstOrDefault(f => f.MissionData.Mission.Id == previousFurthestMissionId);
        
        if (previousMissionFlagTarget != null && previousMissionFlagTarget.Flag != null)
        {
            previousMissionFlagTarget.Flag.UnsetAsCurrent();
        }
        else
        {
            Debug.LogWarning(string.Format("Unable to deactivate mission {0}", previousFurthestMissionId));
            return;
        }
    }

    public void PrepareNextMission( string missionId )
    {
        // When no target has this id, only a warning is logged.
        MissionFlagTarget missionFlagTarget = mapRegionVariant.flagTargets.FirstOrDefault(f => f.MissionData.Mission.Id == missionId);

        if (missionFlagTarget != null)
        {
            missionFlagTarget.Flag.SetAsLockedForAnimation();
        }
        else
        {
            Debug.LogWarning(string.Format("Unable to prepare next mission {0}", missionId ));
            return;
        }
    }

    public void PreparePreviousMission( string missionId )
    {
         MissionFlagTarget missionFlagTarget = mapRegionVariant.flagTargets.FirstOrDefault(f => f.MissionData.Mission.Id == missionId);

        if (missionFlagTarget != null)
        {
            missionFlagTarget.Flag.SetAsCurrentForAnimation();
        }
        else
        {
            Debug.LogWarning(string.Format("Unable to prepare previous mission {0}", missionId ));
            return;
        }
    }

    void SetWarIconStatus()
    {
        mapRegionVariant.ShowWarIcon( MissionRegionData.ShowWarOutlawIcon );
    }
}
