/*
 * Drives the reward machine scene. Init reads the machine type from scene data, then picks its
 * background, texture and one of the two button views, destroying the other. Each frame the model
 * yaws slightly with the device gyro, and while shaking, the shakeable parts jitter and the light
 * flickers. Drops arrive from the machine with a delay by index, or from a pack at once. Each goes
 * into dropViews and reports back when it reaches its slot, so the "OPEN ALL" button appears once
 * every listed drop is in place. Rewarded cards and can contents are laid out over the canvas at
 * their drop's screen position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Opencoding.Console;

public class MachineView : MonoBehaviour {
    /// <summary>
    /// Peak jitter per axis in local units; each offset falls in the open range −0.001 to 0.001.
    /// </summary>
    private const float SHAKE_AMPLITUDE = 0.001f;

    public Camera backgroundCamera;
    public Camera mainCamera;

    public Image background;


    public Transform worldTransform;
    public Transform machineModel;
    public Light mainLight;
    public List<Transform> shakeables;

    public Transform outlawCardContainerTransform;

    public Material machineMaterial;

    public Button openAllButton;

    public MachineButtonBasicView buttonBasicView;
    public MachineButtonPremiumView buttonPremiumView;

    /// <summary>
    /// Counts only coffin and can drops; the pack from AddPackDrop is not listed.
    /// </summary>
    public int DropItemCount { get { return dropViews.Count; } }
    private MachineType machineType;
    private Quaternion initialGyroAttitude;

    private bool shaking = false;

    /// <summary>
    /// Index-aligned with shakeables; it is filled once in Init and used to restore positions.
    /// </summary>
    private List<Vector3> shakeableInitialPositions = new List<Vector3>();

    private Color initialMainLightColor;
    private float initialMainLightIntensity;
    private Quaternion initialMainLightRotation;

    private List<IMachineDrop> dropViews = new List<IMachineDrop>();
    private List<OutlawCardView> outlawCardViews = new List<OutlawCardView>();
    private List<MachineCanContentView> canContentViews = new List<MachineCanContentView>();

    void Start()
    {
        Init();
    }

    #region Update

    void Update()
    {
        // Update rotation of machine model from gyro attitude data

        var deltaRotation = Quaternion.Inverse(Input.gyro.attitude) * initialGyroAttitude;
        // Euler angles come back as 0–360, so the checks below wrap them to −180–180; e.g. 350
        // becomes −10.
        var rotation = deltaRotation.eulerAngles;
        var eulerRotation = machineModel.transform.eulerAngles;

        if (rotation.x > 180f)
        {
            rotation.x -= 360f;
        }

        if (rotation.y > 180f)
		{
			rotation.y -= 360f;
		}

		// If device is not looking down too much, start controlling rotation using gyro
		// (not including the up and down looking, to compensate for the isometric perspective)
        if (rotation.x > -45f)
		{
			eulerRotation.y = -180f - (rotation.y / 20f);
		}
		else
		{
			// Tilted down past −45 degrees, the model snaps back to its rest yaw.
			eulerRotation.y = -180f;
		}

        machineModel.transform.eulerAngles = eulerRotation;

		// Shake!
        if (shaking)
        {
            for (int i = 0; i < shakeables.Count; i++)
            {
                // Each axis gets one random value minus another, both scaled by SHAKE_AMPLITUDE,
                // on top of the stored rest position.
                shakeables[i].localPosition = shakeableInitialPositions[i] +
                   (new Vector3((Random.value * SHAKE_AMPLITUDE) - (Random.value * SHAKE_AMPLITUDE),
                        (Random.value * SHAKE_AMPLITUDE) - (Random.value * SHAKE_AMPLITUDE),
                        (Random.value * SHAKE_AMPLITUDE) - (Random.value * SHAKE_AMPLITUDE)));
            }

            // Change light color when shaking
            if (mainLight.intensity == initialMainLightIntensity || Random.value < 0.1f)
            {
                mainLight.color = ColorUtils.GetRandomColor(0.5f);
                // Intensity becomes 0.5 to 1.5 times the stored original.
                mainLight.intensity = initialMainLightIntensity * (0.5f + Random.value);
            }
        }

        // Escape maps to the device back button, and is ignored while the user bar is disabled.
        if (Input.GetKeyDown(KeyCode.Escape) && !UserBarView.Instance.Disabled)
        {
            NativeOSUtils.TryDispatchDeviceBackButtonClick();
        }
    }

    void OnDestroy()
    {
        // Turns off the gyro that Init turned on.
        Input.gyro.enabled = false;
    }

    #endregion

    private void Init()
    {
        // SceneData is cast to int and then to MachineType.
        machineType = (MachineType)(int)AppModel.Instance.SceneData;

        // Start gyro and make note of initial attitude
        Input.gyro.enabled = true;
        // Stored as the neutral pose that Update measures device rotation against.
        initialGyroAttitude = Input.gyro.attitude;

        foreach(var shakeable in shakeables)
        {
            shakeableInitialPositions.Add(shakeable.localPosition);
        }

        // Initialize main light color and intensity
        initialMainLightColor = mainLight.color;
        initialMainLightIntensity = mainLight.intensity;
        initialMainLightRotation = mainLight.transform.rotation;

        if (machineType == MachineType.basic)
        {
            // Load Background image
            background.sprite = Resources.Load<Sprite>("Textures/Machine/basic_machine_bg"); 

            // Load Machine Texture
            var machineTexture = Resources.Load<Texture>("Textures/Machine/machine_basic");
            // Sets the texture on the shared material, so every renderer using that material
            // changes with it.
            machineModel.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", machineTexture);
            // Only the matching button view is kept; Disable and UpdateUI rely on machineType to
            // touch only the survivor.
            Destroy(buttonPremiumView.gameObject);
        }
        else
        {
            // Load Background image
            background.sprite = Resources.Load<Sprite>("Textures/Machine/premium_machine_bg");

            // Load Machine Texture
            var machineTexture = Resources.Load<Texture>("Textures/Machine/machine_premium");
            machineModel.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_MainTex", machineTexture);
            Destroy(buttonBasicView.gameObject);
        }

        // Hide "OPEN ALL" button
        openAllButton.gameObject.SetActive(false);
    }


    public void Disable()
    {
        if (machineType == MachineType.basic)
        {
            buttonBasicView.Disable();
            buttonBasicView.Hide();
        }
        else
        {
            buttonPremiumView.Disable();
            buttonPremiumView.Hide();
        }  
    }

    public void UpdateUI()
    {
		if (machineType == MachineType.basic)
        {
            buttonBasicView.UpdateUI();
            buttonBasicView.Show();
        }
        else
        {
            buttonPremiumView.UpdateUI();
            buttonPremiumView.Show();
        }
    }

	public void DisableDropViews()
	{
        // Affects only drops already added; drops still waiting in their delayed coroutine are not
        // reached.
        dropViews.ForEach(v => v.Disable());
	}

	public void EnableDropViews()
	{
        dropViews.ForEach(v => v.Enable());
	}

	public void StartShaking()
    {
        shaking = true;
    }

    public void StopShaking()
    {
        shaking = false;

        for (int i = 0; i < shakeables.Count; i++)
        {
            // Puts each part back exactly at its rest position from Init, removing the last random
            // offset.
            shakeables[i].localPosition = shakeableInitialPositions[i];
        }

        mainLight.color = initialMainLightColor;
        mainLight.intensity = initialMainLightIntensity;

        // Light rotation springs back to the Init value over 1 s with an elastic ease.
        var tween = mainLight.transform.rotationTo(1f, initialMainLightRotation.eulerAngles, false);
        tween.easeType = GoEaseType.ElasticOut;
    }

    public void ShowMachineEffect()
	{
        string effectName = (machineType == MachineType.basic) ? "MachineEffectBasic" : "MachineEffectPremium";
        GameObjectUtils.InstantiatePrefab(string.Format("Machine/{0}", effectName), effectName, worldTransform);
	}

	public void AddMachineCoffinDrop(int index, string outlawId, int rarity)
    {
        // Spawn runs as a coroutine on CoroutineManager, so this returns before the drop exists.
        CoroutineManager.Instance.ExternalStartCoroutine(AddMachineCoffinDropInternal(index, outlawId, rarity));
    }

    public void AddMachineCanDrop(int index, string type, int amount)
    {
        CoroutineManager.Instance.ExternalStartCoroutine(AddMachineCanDropInternal(index, type, amount));
    }

    private IEnumerator AddMachineCanDropInternal(int index, string type, int amount)
    {
        // Delay grows with index; e.g. index 3 appears after 3 s, spacing drops one second apart.
        yield return new WaitForSeconds(index * 1f);

        AudioManager.Instance.PlayEffect("sfx_coffin_appear", false);

        // Instantiate Can
        var canName = string.Format("Machine/MachineCan{0}", type);
        var canGO = GameObjectUtils.InstantiatePrefab(canName, canName, worldTransform);

        var canView = canGO.GetComponent<MachineCanView>();
        // Subscribed before Init so the final-position event cannot be missed.
        canView.InFinalPosition += CheckAllDropsRevealed;
        canView.AddContent(type, amount.ToString());
        canView.Init(index);

        dropViews.Add(canView);
    }

    private IEnumerator AddMachineCoffinDropInternal(int index, string outlawId, int rarity)
	{
		yield return new WaitForSeconds(index * 1f);

        AudioManager.Instance.PlayEffect("sfx_coffin_appear", false);

        // Instantiate Coffin
        var coffinDropGO = GameObjectUtils.InstantiatePrefab("Machine/MachineCoffinDrop", string.Format("MachineCoffinDrop_{0}", index), worldTransform); 

        var coffinDropView = coffinDropGO.GetComponent<MachineCoffinDropView>();
        // Subscribed before InitFromMachine, which starts the coffin's setup.
        coffinDropView.InFinalPosition += CheckAllDropsRevealed;
        coffinDropView.InitFromMachine(index, outlawId, rarity);

        dropViews.Add(coffinDropView);
	}

    private void CheckAllDropsRevealed()
    {
        // Whe all drops are revealed, show "OPEN ALL" button
        ShowOpenAllButton(dropViews.All(dv => dv.IsInFinalPosition));
    }

    public void AddPackDrop(int rarity)
    {
        // Instantiate Pack
        var packDropGO = GameObjectUtils.InstantiatePrefab("Machine/MachinePackDrop", string.Format("MachinePackDrop"), worldTransform);

        var packDropView = packDropGO.GetComponent<MachinePackDropView>();
        packDropView.Init(rarity);
    }


    public void AddPackCoffinDrop(int index, string outlawId, int rarity, Vector3 packPosition)
    {
        // Pack drops skip the index delay and start from the pack's position.
        AudioManager.Instance.PlayEffect("sfx_coffin_appear", false);

        // Instantiate Coffin
        var coffinDropGO = GameObjectUtils.InstantiatePrefab("Machine/MachineCoffinDrop", string.Format("MachineCoffinDrop_{0}", index), worldTransform);

        var coffinDropView = coffinDropGO.GetComponent<MachineCoffinDropView>();
        coffinDropView.InFinalPosition += CheckAllDropsRevealed;
        coffinDropView.InitFromPack(index, outlawId, rarity, packPosition);

        dropViews.Add(coffinDropView);
    }

    public void AddPackCanDrop(int index, string type, int amount, Vector3 packPosition)
    {
        AudioManager.Instance.PlayEffect("sfx_coffin_appear", false);

        // Instantiate Can
        var canName = string.Format("Machine/MachineCan{0}", type);
        var canGO = GameObjectUtils.InstantiatePrefab(canName, canName, worldTransform);

        var canView = canGO.GetComponent<MachineCanView>();
        canView.InFinalPosition += CheckAllDropsRevealed;
        canView.AddContent(type, amount.ToString());
        canView.InitFromPack(index, packPosition);

        dropViews.Add(canView);
    }

    public void RemoveDropView(IMachineDrop machineDrop)
	{
		// Skips a drop whose own OnDestroy has already run, so Destroy is not called on it again.
		if (machineDrop.Destroyed)
		{
			return;
		}
        
        dropViews.Remove(machineDrop);
        Destroy(machineDrop.gameObject);
	}


    public void AddOutlawCardView(UserOutlaw userOutlaw, Vector3 dropPosition)
    {
        var outlawCardView = ViewUtils.InstantiateSharedOutlawCard(userOutlaw, outlawCardContainerTransform);
        AddItem(outlawCardView.gameObject, dropPosition);
        outlawCardViews.Add(outlawCardView);
    }

    public void AddCanContentItem(string contentType, string contentAmount, Vector3 dropPosition)
    {
        var outlawCardView = GameObjectUtils.InstantiatePrefab<MachineCanContentView>(string.Format("Shared/CanContent{0}", contentType), "CanLabel", outlawCardContainerTransform);
        outlawCardView.SetLabel(contentAmount);
        AddItem(outlawCardView.gameObject, dropPosition);
        canContentViews.Add(outlawCardView);
    }

    private void AddItem(GameObject item, Vector3 dropPosition)
    {
        // Viewport coordinates run 0–1 from the bottom left of the main camera's view.
        var viewPort = mainCamera.WorldToViewportPoint(dropPosition);
        var rect = GetComponent<RectTransform>();
        // Turns the viewport point into an offset from the centre of this view's rect; e.g. x 0.75
        // with width 1000 gives 750 − 500 = 250.
        var cardPosition = new Vector2((viewPort.x * rect.sizeDelta.x) - (rect.sizeDelta.x * 0.5f),
                                       (viewPort.y * rect.sizeDelta.y) - (rect.sizeDelta.y * 0.5f));
        item.GetComponent<RectTransform>().anchoredPosition = cardPosition;
    }

    public void ClearItemViews()
    {
        // Destroys both kinds of item view and empties both lists, so later adds start fresh.
        canContentViews.ForEach(c => Destroy(c.gameObject));
        canContentViews.Clear();
        outlawCardViews.ForEach(c => Destroy(c.gameObject));
        outlawCardViews.Clear();
    }

    public void Darken()
    {
        // Background and machine material fade to 25 percent grey in 0.5 s; Enlighten fades both
        // back to white over the same time.
        background.CrossFadeColor(new Color(0.25f, 0.25f, 0.25f), 0.5f, false, false);
        machineMaterial.colorTo(0.5f, new Color(0.25f, 0.25f, 0.25f), "_Color");
    }

    public void Enlighten()
    {
        background.CrossFadeColor(Color.white, 0.5f, false, false);
        machineMaterial.colorTo(0.5f, Color.white, "_Color");
    }

	public void RevealNext()
	{
		if (dropViews.Count > 0)
		{
			// Opens the first listed drop; it stays first until RemoveDropView takes it out.
			dropViews.First().Open();
		}
	}

    public void ShowOpenAllButton(bool enable)
    {
        openAllButton.gameObject.SetActive(enable);
    }
}
