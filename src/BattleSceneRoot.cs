/*
 * Sets up the battle scene when its object starts. It registers script-callable actions with
 * DLSManager under string aliases, fits the cameras to the reference aspect ratio, builds a Battle
 * from the mission and leader held in AppModel's scene data, and then announces that the scene is
 * ready. Each frame it passes the delta time to that Battle. On destroy it removes aliases and
 * listeners, clears the battle caches and destroys the Battle.
 */
using System.Collections.Generic;
using UnityEngine;
using Opencoding.Console;

/// <summary>
/// 战斗场景根
/// </summary>
public class BattleSceneRoot : MonoBehaviour
{
    /// <summary>
    /// These views and cameras are set on the component. Init and the alias registration use
    /// battleView and gridView without null checks, so both must be assigned.
    /// </summary>
    public BattleView battleView = null;
    public Battle3DView battle3DView = null;
    public GridView gridView = null;
    public Camera underCamera = null;
    public Camera camera3D = null;
    public Camera backgroundCamera = null;
    public Camera mainCamera = null;

    private Battle battle = null;
    /// <summary>
    /// Set in Init so other code can reach the current scene root.
    /// </summary>
    public static BattleSceneRoot instance = null;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Order matters: aliases are registered and cameras adapted before the Battle is built, and
    /// BATTLE_SCENE_READY is dispatched only once the battle exists and its background has been
    /// placed.
    /// </summary>
    private void Init()
    {

        instance = this;

        RegisterDLSAliases();

        InitCameras();

        // SceneData must be a dictionary holding "mission" and "externalLeader". A missing key
        // throws from the indexer, and a value of the wrong type becomes null through as.
        var sceneData = AppModel.Instance.SceneData as Dictionary<string, object>;
        var mission = sceneData["mission"] as Mission;
        var externalLeader = sceneData["externalLeader"] as ExternalOutlaw;
        this.battle = new Battle(mission, externalLeader, this.battleView, this.battle3DView, this.gridView);
        this.battle.Set2DBackgroundPosition();

        // A viewport raised from the bottom means the view is letterboxed. With a reference size
        // of 640x960 and a 1080x2160 screen, fullHeight = 640/1080*2160 = 1280 and actualHeight =
        // (1280-960)/2 = 160, so the 2D view is shifted down by 160 reference units.
        if (this.camera3D.rect.y > 0)
        {
            float fullHeight = ViewUtils.REF_WIDTH / ViewUtils.ScreenWidth * ViewUtils.ScreenHeight;
            float actualHeight = (fullHeight - ViewUtils.REF_HEIGHT) / 2;
            BattleView.VerticalCameraOffset = new Vector2(0, -actualHeight);
        }

        EventManager.DispatchEvent(this, "AppEvent.BATTLE_SCENE_READY", null);

        AnalyticManager.LogScene(Scene.BATTLE);

        ViewUtils.HideLoadingPanel();

        // Added last and removed again in OnDestroy.
        EventManager.AddListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", this.OnDeviceBackButtonClick);
    }

    private void RegisterDLSAliases()
    {
        // Each alias binds a script-facing name to a method. DLSCall later invokes these by name
        // through DLSManager.CallAction, and the generic argument is the type of the single
        // parameter.
        DLSManager.RegisterAction("BattleSceneRoot:Disable", this.Disable);
        DLSManager.RegisterAction("BattleSceneRoot:Enable", this.Enable);

        DLSManager.RegisterAction<string>("GridView:PlayItemFlashAnimation", this.gridView.PlayItemFlashAnimation);
        DLSManager.RegisterAction<string>("GridView:StopItemFlashAnimation", this.gridView.StopItemFlashAnimation);
        DLSManager.RegisterAction("GridView:StopAllItemFlashAnimation", this.gridView.StopAllItemFlashAnimation);

        DLSManager.RegisterAction<bool>("GridItemView:SetStartFlashAnimationOnMatchedItems", GridItemView.SetStartFlashAnimationOnMatchedItems);
        DLSManager.RegisterAction("GridItemView:ResumeDestroyAnimationOnMatchedItems", GridItemView.ResumeDestroyAnimationOnMatchedItems);

        DLSManager.RegisterAction<int>("BattleView:StartCardViewHighlightByIndex", this.battleView.StartCardViewHighlightByIndex);
        DLSManager.RegisterAction<int>("BattleView:StopCardViewHighlightByIndex", this.battleView.StopCardViewHighlightByIndex);
    }

    private void InitCameras()
    {
        // Adapt camera to designed aspect ratio.
        if (this.camera3D != null)
        {
            CameraUtils.AdaptCamera(this.camera3D, ViewUtils.REF_ASPECT_RATIO, true);
        }

        if (this.backgroundCamera != null)
        {
            CameraUtils.AdaptCamera(this.backgroundCamera, ViewUtils.REF_ASPECT_RATIO, false);
        }
    }

    private void Update()
    {
        // The battle is null until Init runs from Start.
        if (this.battle != null)
        {
            this.battle.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Reached through the "BattleSceneRoot:Disable" alias. It blocks dragging on the grid and
    /// shows its disabled panel.
    /// </summary>
    private void Disable()
    {
        this.gridView.DisableDrag();
        this.gridView.ShowDisabledPanel();
    }

    /// <summary>
    /// Counterpart reached through "BattleSceneRoot:Enable". It turns grid dragging back on.
    /// </summary>
    private void Enable()
    {
        this.gridView.EnableDrag();
    }

    private void UnregisterDLSAliases()
    {
        DLSManager.Unregister("BattleSceneRoot:Disable");
        DLSManager.Unregister("BattleSceneRoot:Enable");

        DLSManager.Unregister("GridView:PlayItemFlashAnimation");
        DLSManager.Unregister("GridView:StopItemFlashAnimation");

        DLSManager.Unregister("BattleView:StartCardViewHighlightByIndex");
        DLSManager.Unregister("BattleView:StopCardViewHighlightByIndex");
    }

    private void OnDestroy()
    {
        // Aliases are removed first, so scripts can no longer reach this scene's views. The Battle
        // is destroyed last, after the token asset cache and the Battle particle pool group are
        // cleared.
        this.UnregisterDLSAliases();

        EventManager.RemoveListener("AppViewEvent.DEVICE_BACK_BUTTON_CLICK", this.OnDeviceBackButtonClick);

        TokenAssetManager.ClearAssetCache();
        ParticleSystemPool.Instance.ClearGroup(ParticlePoolGroupType.Battle);

        if (this.battle != null)
        {
            this.battle.Destroy();
        }
    }

    private void OnDeviceBackButtonClick(object source, Dictionary<string, object> data)
    {
        // The IsOpen check keeps repeated back presses from opening a second exit popup.
        if (!BattleExitPopUpView.IsOpen)
        {
            this.battle.ShowExitPopup();
        }
    }

    public void OnMenuButtonClick()
    {
        // Same guard as the back-button handler, for the on-screen menu button.
        if (!BattleExitPopUpView.IsOpen)
        {
            this.battle.ShowExitPopup();
        }
    }
}
