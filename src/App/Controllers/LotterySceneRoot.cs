/*
 * Sets up the lottery scene when it starts by refreshing the user bar, announcing the scene as
 * ready, hiding the loading panel and showing or clearing the premium and basic rooster counts on
 * the view. A machine button disables the user bar and view, then asks the app to load the machine
 * scene with the machine type. Accepting the prompt with Id "SceneDisabledPromptPopUp" enables
 * them again.
 */
using System.Collections.Generic;

using Opencoding.CommandHandlerSystem;

using UnityEngine;
using UnityEngine.UI;

public class LotterySceneRoot : MonoBehaviour {

    public LotteryView lotteryView;

    /// <summary>
    /// Unity calls Start once before the first frame, so Init runs once per scene instance.
    /// </summary>
    void Start() {
        this.Init();
    }

    void Init() {
        if(GuildButton.Instance.IsLocked()) {
            this.lotteryView.DisableQuickDraw();
        }

        UserBarView.Instance.Refresh();
        EventManager.DispatchEvent(this, "AppEvent.LOTTERY_SCENE_READY", null);
        AnalyticManager.LogScene(Scene.LOTTERY);

        EventManager.AddListener(
            "AppViewEvent.PROMPT_ACCEPT",
            new EventManager.EventHandlerDelegate(OnPromptPopUpAccept)
        );

        ViewUtils.HideLoadingPanel();

        int premiumRooster = RoosterManager.GetRooster(RoosterCategory.LOTTERY_PREMIUM);
        if (premiumRooster > 0) {
            lotteryView.SetPremiumRooster(premiumRooster);
        } else {
            lotteryView.ClearPremiumRooster();
        }

        int basicRooster = RoosterManager.GetRooster(RoosterCategory.LOTTERY_BASIC);
        // Basic count shows only if positive and the guild button is unlocked; for example, a
        // count of 3 with a locked guild button clears it.
        if (basicRooster > 0 && !GuildButton.Instance.IsLocked()) {
            lotteryView.SetBasicRooster(basicRooster);
        } else {
            lotteryView.ClearBasicRooster();
        }
    }

    void Disable() {
        UserBarView.Instance.Disable();
        this.lotteryView.Disable();
    }

    void Enable() {
        UserBarView.Instance.Enable();
        this.lotteryView.Enable();
    }

    void OnDestroy() {
        // Pairs with the AddListener call in Init.
        EventManager.RemoveListener(
            "AppViewEvent.PROMPT_ACCEPT",
            new EventManager.EventHandlerDelegate(OnPromptPopUpAccept)
        );
    }

    void OnPromptPopUpAccept(
        object source,
        Dictionary<string, object> data
    ) {
        PromptPopUpView popUpView = source as PromptPopUpView;

        // Only this Id re-enables the scene; other accepted prompts do nothing here.
        switch(popUpView.Id) {
            case "SceneDisabledPromptPopUp":
                Enable();
                break;
        }
    }

    public void OnBasicMachineButtonClick() {
        Disable();

        // The "type" entry tells the machine scene which machine to open.
        var data = new Dictionary<string, object> {
            { "type", MachineType.BASIC }
        };

        App.Instance.TryLoadSceneRequestDispatch(Scene.MACHINE, data);
    }

    public void OnPremiumMachineButtonClick() {
        Disable();

        var data = new Dictionary<string, object> {
            { "type", MachineType.PREMIUM }
        };

        App.Instance.TryLoadSceneRequestDispatch(Scene.MACHINE, data);
    }

    /// <summary>
    /// Logs the event and then shows the video ads panel, without disabling the scene.
    /// </summary>
    public void OnIronLotteryButtonClick() {
        AnalyticManager.LogEvent("VIDEO_ADS", "PANEL_OPENED", "Lottery");
        ViewUtils.ShowVideoAdsPanel();
    }
}
