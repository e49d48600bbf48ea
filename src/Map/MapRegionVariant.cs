/*
 * Holds the visuals of one map region: name text, base texture, road spline decorations, a war
 * zone indicator and a list of flag targets. Flags are pooled. When the region turns visible,
 * SetVisibility takes one flag from the pool per target with mission data. When the region turns
 * hidden, it returns those flags and their outlaw card sprites. SetObjectPools and SetCamera must
 * be called before visibility first turns on. AddMissionFlagData fills targets in order and
 * creates extra ones when the prefab's targets run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MapRegionVariant : MonoBehaviour 
{
    // Serialized
    [SerializeField]
    private TextMesh regionNameText;
    [SerializeField]
    private BezierSpline roadSpline;
    [SerializeField]
    private MeshRenderer regionBase;
    [SerializeField]
    private Transform warContainer;
    [SerializeField]
    private TextMesh warZoneText;
	/// <summary>
	/// Targets come from the prefab and may be extended by AddMissionFlagData. Each target's Flag
	/// is set only while the region is visible.
	/// </summary>
	public List<MissionFlagTarget> flagTargets;
    [SerializeField]
    private SplineDecorator roadSplineDecorator;

    // Private
    private Camera mapCamera;
    /// <summary>
    /// Index of the next target that AddMissionFlagData fills.
    /// </summary>
    private int nextFlagIndex;
    private ComponentPool<MissionFlag> missionFlagObjectPool;
    private bool visible;
    /// <summary>
    /// Flags currently taken from the pool; UpdateFlagLayers and the highlight lookup read this
    /// list.
    /// </summary>
    private List<MissionFlag> missionFlags;

    /// <summary>
    /// Flags farther in z than the cloud use lowerLayer, and flags at or in front of the cloud use
    /// upperLayer.
    /// </summary>
    private int lowerLayer;
    private int upperLayer;

    private GameObject smoke;

    private Coroutine highlightCoroutine;
    private GoTween warTextScaleTween;

    void Awake()
    {
        lowerLayer = LayerMask.NameToLayer("3D");
        upperLayer = LayerMask.NameToLayer("3D Props");
        missionFlags = new List<MissionFlag>();

        ShowWarIcon(false);
    }

    void OnDestroy()
    {
        foreach (MissionFlagTarget flagTarget in flagTargets)
        {
            if (flagTarget.Flag == null) continue;

            // Outlaw card sprites of flags still held go back to the sprite cache when the region
            // is destroyed.
            OutlawCardSpriteCache.Return(flagTarget.MissionData.BossOutlaw, flagTarget.Flag.OutlawCard);
        }

        if (highlightCoroutine != null)
            CoroutineManager.Instance.StopCoroutine(highlightCoroutine);

        if (warTextScaleTween != null)
            warTextScaleTween.destroy();
    }

    public float RoadLength
    {
        get
        {
            // Road length is the z span between the first and last control points. For example, z
            // 0 and z 12 give 12, and a spline running toward lower z gives a negative value.
            Vector3 lower = roadSpline.GetControlPoint(0);
            Vector3 upper = roadSpline.GetControlPoint(roadSpline.ControlPointCount - 1);

            return upper.z - lower.z;
        }
    }

    public void SetRegionName( string regionName )
    {
        regionNameText.text = regionName.ToUpper();
    }

    public void SetBase(string areaAssetPath)
    { 
        regionBase.material = Resources.Load<Material>("Materials/Area/RegionBase");
        regionBase.material.mainTexture = TokenAssetManager.LoadAsset<Texture2D>(areaAssetPath);
    }

    public void ShowWarIcon(bool showWarOutlawIcon)
    {
        warContainer.gameObject.SetActive(showWarOutlawIcon);

        if (showWarOutlawIcon)
        {
            warZoneText.text = LocalisationManager.Get("war_zone");
            // Pulses the war text to scale 1.2 and back, taking 0.8 seconds each way and looping
            // with no end (-1 iterations) in ping-pong.
            warTextScaleTween = Go.to(warZoneText.transform, 0.8f, new GoTweenConfig().vector3Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f), false).setIterations(-1, GoLoopType.PingPong).setEaseType(GoEaseType.QuadIn));
        }
        else
        {
            if (warTextScaleTween != null)
            {
                // The scale is reset before the tween is destroyed, so the text does not stay
                // frozen mid-pulse.
                warZoneText.transform.localScale = Vector3.one;
                warTextScaleTween.destroy();
                warTextScaleTween = null;
            }
        }
    
        // Smoke is created on the first show, under the war container at a fixed local offset.
        if (smoke == null && showWarOutlawIcon)
        {
            smoke = GameObjectUtils.InstantiatePrefab("Area/WarSmoke", "WarSmoke", warContainer.transform);
            smoke.transform.localPosition = new Vector3(0.174f, -0.367f, 0.024f);
        }
        else if (smoke != null && !showWarOutlawIcon)
        {
            Destroy(smoke);
        }
    }

    public void SetBlank()
    { 
        regionBase.gameObject.SetActive(false);
        regionNameText.gameObject.SetActive(false);
        foreach (MissionFlagTarget flagTarget in flagTargets)
        {
            flagTarget.gameObject.SetActive(false);
        }
    }

    public void SetVisibility( bool regionIsVisible )
    {
        // Managed recycling of flags
        if (regionIsVisible && !visible)
        {
            visible = true;

            for (int i=0; i<flagTargets.Count; i++)
            {
                MissionFlagTarget flagTarget = flagTargets[i];

                MissionData missionData = flagTarget.MissionData;
                // Targets without mission data get no flag.
                if (missionData == null) continue;

                MissionFlag flag = missionFlagObjectPool.Get();
                flag.gameObject.SetActive(true);
                flag.name = missionData.Mission.Id;
    
                // The flag is parented without keeping its world position, then moved onto the
                // target in world space.
                flag.transform.SetParent(transform, false);
                flag.transform.position = flagTarget.transform.position;

                flag.Init(missionData);
                flag.SetEventCamera(mapCamera);
                
                missionFlags.Add(flag);

                flagTarget.Flag = flag;

                // The target's status follows whether the mission is beaten.
                flagTargets[i].SetStatus(missionData.Beaten);
            } 

            roadSplineDecorator.AddSegments();
        }

        if (!regionIsVisible && visible)
        {
            visible = false;
            
            for (int i=0; i<flagTargets.Count; i++)
            {
                MissionFlagTarget flagTarget = flagTargets[i];

                if (flagTarget.Flag == null)  continue;

                // The card sprite goes back to the cache before the flag returns to the pool. Flag
                // is then cleared so MapMissionRegion's Update skips this target.
                OutlawCardSpriteCache.Return(flagTarget.MissionData.BossOutlaw, flagTarget.Flag.OutlawCard);

                missionFlagObjectPool.Return(flagTarget.Flag);
                flagTarget.Flag = null;
            }

            missionFlags.Clear();

            roadSplineDecorator.ClearSegments();
        }
     
    }

    public void SetObjectPools( GameObjectPool roadTilePool, ComponentPool<MissionFlag> missionFlagPool )
    {
        roadSplineDecorator.ObjectPool = roadTilePool;
        missionFlagObjectPool = missionFlagPool;
    }

    public MissionFlagTarget AddMissionFlagData( MissionData missionData )
    {
        // Prefab targets are reused first. With 3 prefab targets, the fourth call instantiates a
        // new target and appends it at index 3.
        if (nextFlagIndex >= flagTargets.Count)
        {
            flagTargets.Add(GameObjectUtils.InstantiatePrefab<MissionFlagTarget>("Area/MissionFlagTarget", "MissionFlagTarget", transform));
        }
        MissionFlagTarget flagTarget = flagTargets[nextFlagIndex++];
        flagTarget.MissionData = missionData;

        return flagTarget;
    }

    public void SetCamera( Camera mapCamera )
    {
        this.mapCamera = mapCamera;
    }

    public void UpdateFlagLayers( float cloudZPosition )
    {
        for (int i = 0, iLen = missionFlags.Count; i < iLen; i++)
        {
            MissionFlag flag = missionFlags[i];
            GameObject flagGameObject = flag.gameObject;

            // Layer change checks
            if (flag.transform.position.z > cloudZPosition)
            {
                if (flagGameObject.layer == upperLayer)
                {
                    flag.ChangeLayer( lowerLayer, true );
                }
            }
            else if (flagGameObject.layer == lowerLayer)
            {
                flag.ChangeLayer( upperLayer, false );
            }
        }
    }

    public void HighlightMissionFlag( string missionId )
    {
        // The coroutine runs on the CoroutineManager instance, which is why OnDestroy stops it
        // there rather than on this object.
        highlightCoroutine = CoroutineManager.Instance.StartCoroutine(HighlightMissionFlagAfterScrolling( missionId ));
    }

    private IEnumerator HighlightMissionFlagAfterScrolling( string missionId )
    {
        // Wait for map scrolling to finish
        while (AreaView.scrollingStopped == false || missionFlags.Count == 0)
        {
            yield return null;
        }

        // Highlight
        MissionFlag flag = missionFlags.Find( f => f.MissionData.Mission.Id == missionId );
        
        if (flag != null)
            flag.Highlight();

        // Cleared so OnDestroy does not try to stop a finished coroutine.
        highlightCoroutine = null;
    }
}
