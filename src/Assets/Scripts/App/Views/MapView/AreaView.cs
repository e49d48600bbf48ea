/*
 * Drives the scrolling mission map: AddMapMissionRegion stacks region prefabs along z,
 * GenerateMapTiles covers that length with ground tiles, and Update moves worldContainer in z from
 * drags, inertia or automatic scrolls. That movement is clamped between furthestScrollPosition and
 * zero. Each frame, Update also tests registered off-screen marker entries against the map camera
 * and shows or hides a marker at the top or bottom; tapping a marker starts an automatic scroll to
 * its target. The unlock methods move the map to a region, wait a frame and prepare missions, then
 * either unlock in place or animate to the next region before unlocking it. Start must run before
 * regions are added, because it sets the starting z and the cached frustum planes that regions
 * receive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pellabex.Utils;

public class AreaView : MonoBehaviour
{
	/// <summary>
	/// Normal covers drags and inertia. Auto eases toward a marker's target each frame until a drag
	/// resets it. AutoTimed runs the timed area-unlock animation and fires a callback on arrival.
	/// </summary>
	private enum ScrollMode
	{
		Normal,
		Auto,
		AutoTimed
	}

	[SerializeField]
	private Transform worldContainer;
	[SerializeField]
	private Transform regionContainer;
	[SerializeField]
	private Camera mapCamera;
	[SerializeField]
	private
	Camera overlayCamera;
	[SerializeField]
	private Camera victoryPanel3DCamera;
	[SerializeField]
	private Camera victoryPanelFXCamera;

	[SerializeField]
	private MissionInfoPanelView missionInfoPanelView;

	[SerializeField]
	private GameObject currentMissionOffScreenMarkerPrefab;
	[SerializeField]
	private GameObject warMissionOffScreenMarkerPrefab;
	[SerializeField]
	private Transform upperOffScreenMarkerContainer;
	[SerializeField]
	private Transform lowerOffScreenMarkerContainer;

	[SerializeField]
	private Transform mapBaseTile;
	[SerializeField]
	private Transform mapOverlayTile;
	[SerializeField]
	private MapCloudView mapCloudView;
	[SerializeField]
	private float regionStartZPosition = -20f;
	[SerializeField]
	private float scrollDamping = 0.05f;
	[SerializeField]
	private float autoScrollDamping = 0.05f;
	[SerializeField]
	private float baseTileYOffset = -0.02f;
	[SerializeField]
	private float overlayTileYOffset = 0.04f;
	[SerializeField]
	private float areaUnlockAnimationDuration = 2f;
	[SerializeField]
	private GameObject roadTilePrefab;
	[SerializeField]
	private GameObject missionFlagPrefab;

	private GameObject externalLeaderSelectorPopUp;

	/// <summary>
	/// Running z at which the next region is placed; it starts at regionStartZPosition in Start and
	/// grows by each region's length.
	/// </summary>
	private float totalRegionLength;

	public List<MapMissionRegion> MissionAreas { get; private set; }

	private bool isHit;
	private Vector3 regionContainerStartPosition;
	private Vector3 hitPosition;
	/// <summary>
	/// Offset of the current pointer hit from the drag's first hit; it is reset to zero on release
	/// so the next drag starts fresh.
	/// </summary>
	private Vector3 hitPositionDelta = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Per-frame change of the drag offset, kept after release so Update can continue the scroll as
	/// inertia.
	/// </summary>
	private Vector3 scrollVelocity;
	/// <summary>
	/// Lower z limit for scrolling. Until SetFurthestRegion is called it is zero, so the container
	/// cannot move away from z zero.
	/// </summary>
	private Vector3 furthestScrollPosition;
	private Vector3 autoScrollPosition;

	private Dictionary<MapOffScreenMarkerEntry, MapOffScreenMarker> offScreenMarkers;

	private int currentMapTileIndex;
	private bool scrollingEnabled;
	private Plane[] mapCameraFrustumPlanes;
	private Vector3 autoAnimateTargetPosition;
	private Action autoAnimateOnComplete;
	private float autoAnimateDuration;
	/// <summary>
	/// Static so other code can read it; true when the container moved less than about 0.03 units
	/// in the last frame.
	/// </summary>
	public static bool scrollingStopped = false;
	private ScrollMode scrollMode;
	private GameObjectPool roadTilePool;
	private ComponentPool<MissionFlag> missionFlagPool;
	private Vector3 previousContainerPosition;
	private List<MapOffScreenMarkerEntry> offScreenMarkerEntries;

	private void Awake()
	{
		offScreenMarkerEntries = new List<MapOffScreenMarkerEntry>();

		roadTilePool = new GameObjectPool(new RoadSegmentFactory(roadTilePrefab));
		missionFlagPool = new ComponentPool<MissionFlag>(new MissionFlagFactory(missionFlagPrefab));

		MissionAreas = new List<MapMissionRegion>();
		offScreenMarkers = new Dictionary<MapOffScreenMarkerEntry, MapOffScreenMarker>();
		regionContainer.RemoveAllChildren();
	}

	private void Start()
	{
		missionInfoPanelView.gameObject.SetActive(false);

		totalRegionLength = regionStartZPosition;
		mapCameraFrustumPlanes = GeometryUtility.CalculateFrustumPlanes(mapCamera);

		EnableScrolling();
	}

	private void Update()
	{
		// entriesCount is read once, so entries added during the loop are not checked until the
		// next frame.
		for (int i = 0, entriesCount = offScreenMarkerEntries.Count; i < entriesCount; i++)
		{
			MapOffScreenMarkerEntry entry = offScreenMarkerEntries[i];
			if (entry.TargetType == MapOffScreenMarkerTargetType.Point)
			{
				// Viewport y is 0 at the bottom edge and 1 at the top, so 1 or more is above the
				// screen and 0 or less is below it.
				float frustumTestTransformHeight = mapCamera.WorldToViewportPoint(entry.FrustumTestTransform.position).y;

				if (frustumTestTransformHeight >= 1 && !entry.isOffScreen)
				{
					entry.isOffScreen = true;
					entry.offScreenState = MapOffScreenState.OffScreenAtTop;
				}
				else if (frustumTestTransformHeight <= 0 && !entry.isOffScreen)
				{
					entry.isOffScreen = true;
					entry.offScreenState = MapOffScreenState.OffScreenAtBottom;
				}
				else if (frustumTestTransformHeight < 1 && frustumTestTransformHeight > 0 && entry.isOffScreen)
				{
					entry.isOffScreen = false;
				}
				else
				{
					// No state change, so no show or hide call is made this frame.
					continue;
				}
			}
			else if (entry.TargetType == MapOffScreenMarkerTargetType.Bounds)
			{
				// The frustum planes were computed once in Start. Scrolling moves worldContainer,
				// not the map camera, so the planes stay valid while only the container scrolls.
				bool checkFrustum = GeometryUtility.TestPlanesAABB(mapCameraFrustumPlanes, entry.TargetCollider.bounds);
				if (!checkFrustum && !entry.isOffScreen)
				{
					// The side is chosen by the sign of the dot product between an axis
					// perpendicular to the camera's forward and the right axis, and the direction
					// from the target to the camera: negative means top, otherwise bottom.
					Vector3 mapForward = Vector3.Cross(mapCamera.transform.forward, Vector3.right);
					Vector3 markerDelta = mapCamera.transform.position - entry.FrustumTestTransform.position;
					markerDelta.Normalize();

					entry.isOffScreen = true;
					entry.offScreenState = Vector3.Dot(mapForward, markerDelta) < 0 ? MapOffScreenState.OffScreenAtTop : MapOffScreenState.OffScreenAtBottom;
				}
				else if (checkFrustum && entry.isOffScreen)
				{
					entry.isOffScreen = false;
				}
				else
				{
					continue;
				}
			}

			OnOffScreenChange(entry);
		}

		Vector3 targetPosition;

		// A timed animation takes precedence over dragging, so input cannot interrupt an area
		// unlock.
		if (scrollMode == ScrollMode.AutoTimed)
		{
			// autoAnimateDuration is the SmoothDamp smooth time, so the move slows as it nears the
			// target rather than ending at an exact time.
			targetPosition = Vector3.SmoothDamp(worldContainer.transform.position, autoAnimateTargetPosition, ref velocity, autoAnimateDuration);

			// A squared distance below 0.01 means within 0.1 units. The callback runs before the
			// mode returns to Normal.
			if (Vector3.SqrMagnitude(autoAnimateTargetPosition - targetPosition) < 0.01f)
			{
				autoAnimateOnComplete();
				scrollMode = ScrollMode.Normal;
			}
		}
		else if (isHit && scrollingEnabled)
		{
			Vector3 mousePosition;
			RaycastHit targetInfo;
			if (Physics.Raycast(mapCamera.ScreenPointToRay(Input.mousePosition), out targetInfo))
			{
				mousePosition = targetInfo.point;
			}
			else
			{
				// Returning here skips the clamp and the scrollingStopped update for this frame.
				return;
			}

			Vector3 newHitPositionDelta = mousePosition - hitPosition;
			// Example: if the hit offset moved from 2 to 3 in z, scrollVelocity.z is -1. After
			// release, the inertia branch subtracts it, so the map keeps moving about +1 per frame
			// and slows down.
			scrollVelocity = hitPositionDelta - newHitPositionDelta;
			hitPositionDelta = newHitPositionDelta;
			targetPosition = worldContainer.transform.position;
			// The position follows the pointer's total offset from where the drag began, not
			// frame-by-frame increments, so the dragged point stays under the pointer.
			targetPosition.z = regionContainerStartPosition.z + hitPositionDelta.z;
			scrollMode = ScrollMode.Normal;
		}
		else if (scrollMode == ScrollMode.Auto)
		{
			// Moves a fixed fraction (autoScrollDamping) of the remaining distance each frame, so
			// it approaches the target without a set end.
			targetPosition = Vector3.Lerp(worldContainer.transform.position, autoScrollPosition, autoScrollDamping);
		}
		else
		{
			// Inertia decays by scrollDamping of the remaining velocity per frame. This branch
			// also runs when scrolling is disabled mid-drag.
			scrollVelocity = Vector3.Lerp(scrollVelocity, Vector3.zero, scrollDamping);
			targetPosition = worldContainer.transform.position;
			targetPosition.z -= scrollVelocity.z;
		}

		// The clamp keeps z within [furthestScrollPosition.z, 0]. Example: with
		// furthestScrollPosition z at -40, a target z of -45 snaps to furthestScrollPosition and a
		// target of 3 snaps to zero.
		if (targetPosition.z > 0f)
		{
			worldContainer.position = Vector3.zero;
		}
		else if (targetPosition.z < furthestScrollPosition.z)
		{
			worldContainer.position = furthestScrollPosition;
		}
		else
		{
			worldContainer.position = targetPosition;
		}

		Vector3 delta = worldContainer.position - previousContainerPosition;
		scrollingStopped = delta.sqrMagnitude < 0.001f;
		previousContainerPosition = worldContainer.position;
	}

	public void HideWarOffScreenMarkers()
	{
		// Only the first War entry is handled: it is marked on screen so its marker hides, then
		// removed from the list. The method returns straight after, so the foreach does not go on
		// over the changed list.
		foreach (MapOffScreenMarkerEntry entry in offScreenMarkerEntries)
		{
			if (entry.Type == MapOffScreenMarkerType.War)
			{
				entry.isOffScreen = false;
				OnOffScreenChange(entry);
				offScreenMarkerEntries.Remove(entry);
				return;
			}
		}
	}

	/// <summary>
	/// Entries are only checked by Update from its next pass on, starting from the isOffScreen
	/// value the entry already holds.
	/// </summary>
	public void AddOffScreenMapMarkerEntry(MapOffScreenMarkerEntry entry)
	{
		offScreenMarkerEntries.Add(entry);
	}

	public MapMissionRegion AddMapMissionRegion(MissionRegionData missionRegionData)
	{
		// Assumes Start has already run, since mapCameraFrustumPlanes and totalRegionLength are
		// set there.
		MapMissionRegion region = GameObjectUtils.InstantiatePrefab<MapMissionRegion>("Area/Region", "Area/Region", regionContainer);
		region.SetMapCamera(mapCamera, mapCameraFrustumPlanes);
		region.SetCloud(mapCloudView);
		region.Init(missionRegionData, roadTilePool, missionFlagPool);
		// Regions are stacked end to end along z. Example: with regionStartZPosition -20 and
		// lengths 30 and 50, the regions sit at z -20 and 10, and totalRegionLength becomes 60.
		region.transform.position = new Vector3(0f, 0f, totalRegionLength);
		// Pointer presses and releases on any region drive dragging through OnTerrainDown and
		// OnTerrainUp.
		region.OnDown += OnTerrainDown;
		region.OnUp += OnTerrainUp;
		totalRegionLength += region.RegionLength;

		MissionAreas.Add(region);

		return region;
	}

	public void GenerateMapTiles()
	{
		float tileLength = mapBaseTile.localScale.y;
		// Only tiles beyond currentMapTileIndex are created, so calling this again after adding
		// regions adds just the missing ones. Example: totalRegionLength 25 and tile length 10
		// need 3 tiles; the first call creates indices 1 to 3, centred at z 15, 25 and 35.
		int totalNeededTileCount = Mathf.CeilToInt(totalRegionLength / tileLength);

		for (int i = totalNeededTileCount - currentMapTileIndex; i > 0; i--)
		{
			currentMapTileIndex++;

			Transform baseTile = Transform.Instantiate(mapBaseTile);
			// Passing true keeps the instantiated tile's world placement while parenting it beside
			// the template tile.
			baseTile.SetParent(mapBaseTile.parent, true);
			baseTile.position = new Vector3(0, baseTileYOffset, (tileLength * 0.5f) + (currentMapTileIndex * tileLength));

			Transform overlayTile = Transform.Instantiate(mapOverlayTile);
			overlayTile.SetParent(mapOverlayTile.parent, true);
			overlayTile.position = new Vector3(0, overlayTileYOffset, (tileLength * 0.5f) + (currentMapTileIndex * tileLength));
		}
	}

	public void Enable()
	{
		EnableScrolling();
	}

	public void Disable()
	{
		DisableScrolling();
	}

	/// <summary>
	/// The parameter is matched against region area ids, not mission ids.
	/// </summary>
	public bool IsMissionIdAvailable(string missionAreaId)
	{
		return null != GetRegionById(missionAreaId);
	}

	/// <summary>
	/// missionAreaId must match a loaded region, since the region found is used directly.
	/// </summary>
	public void GoToMissionArea(string missionAreaId, string missionId = null)
	{
		MapMissionRegion region = GetRegionById(missionAreaId);
		GoToRegion(region);

		if (missionId != null)
		{
			region.HighlightMissionFlag(missionId);
		}
	}

	public void ShowMissionInfoPanel(MissionData missionData)
	{
		missionInfoPanelView.SetMissionData(missionData);
		missionInfoPanelView.Open();
	}

	public void ShowVictoryPanel(BattleVictory battleVictory)
	{
		// Victory and loss use the same prefab and component, differing only in the object name
		// and the Init overload. Both turn on the two panel cameras, which HideVictoryPanelCameras
		// turns off again.
		victoryPanel3DCamera.gameObject.SetActive(true);
		victoryPanelFXCamera.gameObject.SetActive(true);

		VictoryPanelView victoryPanelView = GameObjectUtils.InstantiatePrefab<VictoryPanelView>("Area/AreaVictoryPanel", "AreaVictoryPanel", transform);
		victoryPanelView.Init(battleVictory);
	}

	public void ShowLossPanel(BattleLoss battleLoss)
	{
		victoryPanel3DCamera.gameObject.SetActive(true);
		victoryPanelFXCamera.gameObject.SetActive(true);

		VictoryPanelView victoryPanelView = GameObjectUtils.InstantiatePrefab<VictoryPanelView>("Area/AreaVictoryPanel", "AreaLossPanel", transform);
		victoryPanelView.Init(battleLoss);
	}

	public void ShowExternalLeaderSelectorPopUp(List<ExternalOutlaw> externalOutlaws)
	{
		externalLeaderSelectorPopUp = GameObjectUtils.InstantiatePrefab("Area/AreaExternalLeaderSelectorPopUp", "AreaExternalLeaderSelectorPopUp", transform);
		externalLeaderSelectorPopUp.GetComponent<ExternalLeaderSelectorPopUpView>().Init(externalOutlaws.ToArray());
	}

	public void ShowMissionConfirmationPanelPopUp(string missionName, int energy, List<UserOutlaw> userSquad, ExternalOutlaw externalLeader)
	{
		MissionConfirmationPanelPopUpView view = GameObjectUtils.InstantiatePrefab<MissionConfirmationPanelPopUpView>("Area/AreaMissionConfirmationPanelPopUp", "AreaMissionConfirmationPanelPopUp", transform);
		view.Init(missionName, energy, userSquad, externalLeader);
	}

	public void SetFurthestRegion(string id)
	{
		// Negated because the container moves opposite to the content: showing a region at local z
		// 40 needs the container at z -40, which becomes the furthest scroll limit.
		furthestScrollPosition = GetRegionById(id).transform.localPosition;
		furthestScrollPosition.z = -furthestScrollPosition.z;
	}

	public void HideWarOutlawIcons()
	{
		foreach (MapMissionRegion missionRegion in MissionAreas)
		{
			missionRegion.HideWarOutlawIcon();
		}

		HideWarOffScreenMarkers();
	}

	/// <summary>
	/// Only blocks starting and continuing drags; automatic scrolls and inertia still run in
	/// Update.
	/// </summary>
	public void DisableScrolling()
	{
		scrollingEnabled = false;
	}

	public void EnableScrolling()
	{
		scrollingEnabled = true;
	}

	public void CloseInfoPanel()
	{
		missionInfoPanelView.Close();
	}

	public void HideVictoryPanelCameras()
	{
		victoryPanel3DCamera.gameObject.SetActive(false);
		victoryPanelFXCamera.gameObject.SetActive(false);
	}

	public void UpdateCloudPosition()
	{
		// Moves the cloud to the first region whose data is hidden. If no region is hidden, the
		// cloud stays where it is.
		foreach(MapMissionRegion missionRegion in MissionAreas)
		{
			if(missionRegion.MissionRegionData.Hidden)
			{
				mapCloudView.MoveToRegion(missionRegion);
				return;
			}
		}
	}

	public void SetCloudToRegionIndex(int regionIndex)
	{
		// Same as regionIndex < MissionAreas.Count. An index past the end leaves the cloud where
		// it is.
		if (MissionAreas.Count >= regionIndex + 1)
		{
			mapCloudView.MoveToRegion(MissionAreas[regionIndex]);
		}
	}

	public void ShowOffScreenMarkers()
	{
		upperOffScreenMarkerContainer.gameObject.SetActive(true);
		lowerOffScreenMarkerContainer.gameObject.SetActive(true);
	}

	public void HideOffScreenMarkers()
	{
		upperOffScreenMarkerContainer.gameObject.SetActive(false);
		lowerOffScreenMarkerContainer.gameObject.SetActive(false);
	}

	public IEnumerator PrepareToUnlockNewMission(string missionAreaId, string previousMissionId, string nextMissionId)
	{
		MapMissionRegion region = GetRegionById(missionAreaId);
		GoToRegion(region);

		// Wait for one frame to let the GoToRegion move take effect
		yield return null;

		region.PreparePreviousMission(previousMissionId);
		region.PrepareNextMission(nextMissionId);
	}

	public void UnlockNewMission(string missionAreaId, string previousMissionId, string nextMissionId)
	{
		MapMissionRegion region = GetRegionById(missionAreaId);
		region.DeactivatePreviousMission(previousMissionId);
		region.UnlockNewMission(nextMissionId);
	}

	public IEnumerator PrepareToUnlockNewArea(string previousMissionAreaId, string nextMissionAreaId, string previousMissionId, string nextMissionId)
	{
		MapMissionRegion previousRegion = GetRegionById(previousMissionAreaId);
		MapMissionRegion nextRegion = GetRegionById(nextMissionAreaId);
		GoToRegion(previousRegion);

		// Wait for one frame to let the GoToRegion move take effect
		yield return null;

		previousRegion.PreparePreviousMission(previousMissionId);
		nextRegion.PrepareNextMission(nextMissionId);
		mapCloudView.MoveToRegion(nextRegion);
		// Scrolling stays disabled after this. UnlockNewArea does not re-enable it, so re-enabling
		// is left to EnableScrolling or Enable.
		DisableScrolling();
	}

	public void UnlockNewArea(string previousMissionAreaId, string nextMissionAreaId, string previousMissionId, string nextMissionId)
	{
		MapMissionRegion previousRegion = GetRegionById(previousMissionAreaId);

		// If we don't have a region then return
		if( previousRegion == null )
		{
			return;
		}

		MapMissionRegion nextRegion = GetRegionById(nextMissionAreaId);

		previousRegion.DeactivatePreviousMission(previousMissionId);

		// The timed animation brings the next region into place. nextRegion.UnlockNewMission is
		// deferred to the completion callback, so the new mission unlocks only after arrival.
		scrollMode = ScrollMode.AutoTimed;

		autoAnimateTargetPosition = new Vector3(0f, 0f, -nextRegion.transform.localPosition.z);
		autoAnimateDuration = areaUnlockAnimationDuration;
		autoAnimateOnComplete = () =>
		{
			EventManager.DispatchEvent(this, "AreaViewEvent.NEW_AREA_UNLOCK_ANIMATION_COMPLETE", null);
			nextRegion.UnlockNewMission(nextMissionId);
		};

		MapMissionRegion hiddenRegion = MissionAreas.FirstOrDefault(r => r.MissionRegionData.Hidden);
		// Unity's object-to-bool conversion is false when no hidden region exists, and then the
		// cloud is not scrolled. Otherwise the cloud moves over the same duration as the map.
		if (hiddenRegion)
		{
			mapCloudView.ScrollToRegion(hiddenRegion, areaUnlockAnimationDuration); 
		}
	}

	private MapMissionRegion GetRegionById(string missionAreaId)
	{
		// Returns the first region whose data matches, or null when none does.
		return MissionAreas.Find(region => region.MissionRegionData.MissionAreaIdMatches(missionAreaId));
	}

	private void GoToRegion(MapMissionRegion region)
	{
		// Assigned directly, bypassing the clamp until the next Update applies it. The container z
		// becomes the negated local z of the region.
		worldContainer.transform.position = new Vector3(0f, 0f, -region.transform.localPosition.z);
	}

	private void HideOffScreenMarker(MapOffScreenMarkerEntry mapOffScreenMarkerEntry)
	{
		MapOffScreenMarker mapOffScreenMarker;
		if (offScreenMarkers.TryGetValue(mapOffScreenMarkerEntry, out mapOffScreenMarker))
		{
			mapOffScreenMarker.Hide();
		}
	}

	private void ShowOffScreenMarker(MapOffScreenMarkerEntry mapOffScreenMarkerEntry)
	{
		MapOffScreenMarker mapOffScreenMarker;

		// Each entry's marker is created once and reused. Later shows re-run Init with the current
		// top or bottom state and a fresh tap callback.
		if (!offScreenMarkers.TryGetValue(mapOffScreenMarkerEntry, out mapOffScreenMarker))
		{
			mapOffScreenMarker = GameObjectUtils.InstantiatePrefab<MapOffScreenMarker>(mapOffScreenMarkerEntry.PrefabPath, mapOffScreenMarkerEntry.PrefabPath);
			offScreenMarkers.Add(mapOffScreenMarkerEntry, mapOffScreenMarker);
		}

		mapOffScreenMarker.Show();
		// The callback starts ScrollMode.Auto toward the negated local z of the entry's scroll
		// target, the same mapping GoToRegion uses.
		mapOffScreenMarker.Init(mapOffScreenMarkerEntry.offScreenState, () =>
		{
			scrollMode = ScrollMode.Auto;
			autoScrollPosition = new Vector3(0f, 0f, -mapOffScreenMarkerEntry.ScrollTargetTransform.localPosition.z);
		});
		// Passing false keeps the marker's local layout inside the chosen container rather than
		// its world position.
		mapOffScreenMarker.transform.SetParent(mapOffScreenMarkerEntry.offScreenState == MapOffScreenState.OffScreenAtTop ? upperOffScreenMarkerContainer : lowerOffScreenMarkerContainer, false);
	}

	private void OnOffScreenChange(MapOffScreenMarkerEntry mapOffScreenMarkerEntry)
	{
		if (mapOffScreenMarkerEntry.isOffScreen)
		{
			ShowOffScreenMarker(mapOffScreenMarkerEntry);
		}
		else
		{
			HideOffScreenMarker(mapOffScreenMarkerEntry);
		}
	}

	private void OnTerrainUp()
	{
		// scrollVelocity is kept, so the release leaves inertia running in Update.
		isHit = false;
		hitPositionDelta = Vector3.zero;
	}

	private void OnTerrainDown()
	{
		// Presses while scrolling is disabled start no drag.
		if (!scrollingEnabled)
		{
			return;
		}

		// Update applies the drag offset to this start position.
		regionContainerStartPosition = worldContainer.position;
		RaycastHit targetInfo;
		// If the ray hits nothing, isHit is left unchanged and no new drag begins.
		if (Physics.Raycast(mapCamera.ScreenPointToRay(Input.mousePosition), out targetInfo))
		{
			hitPosition = targetInfo.point;
			isHit = true;
		}
	}
}
