/*
 * Runs the post-battle reward panel for both wins and losses. Init builds reward cans keyed by can
 * type and one coffin per outlaw drop, and preloads their views hidden. Once the base panel has
 * scaled in, a tappable main pack appears, and pressing it schedules ShowPackContent, which lays
 * out and shows the cans and coffins. Tap events from those views start the OpenCan or OpenCoffin
 * coroutines. These spawn an explosion, place a 2D label or outlaw card over the 3D drop point,
 * and recheck which of the get-all and OK buttons to show. Init must run before the pack is shown,
 * because the layout and the button checks both read canSlots. Opening the XP can plays the XP
 * bar, whose level-up path brings in the energy can.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pellabex.Framework;
using Pellabex.UI;
using UnityEngine;
using UnityEngine.UI;


public class VictoryPanelView : EpicPanelView {
	/// <summary>
	/// Scale given to every can view as it is placed.
	/// </summary>
	[SerializeField] private Vector3 canScale = new Vector3(3.5f, 3.5f, 3.5f);
	[SerializeField] private Transform contentContainer;
	[SerializeField] private MouseInteractableView mainPack;
	[SerializeField] private RectTransform coffinContainer;
	[SerializeField] private Button getAllButton;
	[SerializeField] private Button okButton;
	[SerializeField] private Button videoReplayButton;
	[SerializeField] private Button closeButton;
	[SerializeField] private VictoryXPBar victoryXpBar;
	[SerializeField] private VictoryLevelUpView victoryLevelUpView;
	[SerializeField] private RectTransform canContainer;
	[SerializeField] private CanvasGroup packContentGroup;
	[SerializeField] private float delayBeforeShowingPackContent;
	[SerializeField] private Vector2 canOffset;
	[SerializeField] private Vector2 coffinOffset;
	[SerializeField] private RectTransform coffinAreaRectTransform;
	[SerializeField] private Vector3 firstCanRotation = new Vector3(250, 0, 0);
	[SerializeField] private Vector3 energyCanStartPosition = new Vector3(0, 200, 0);
	[SerializeField] private float packRevealDuration;

	/// <summary>
	/// Widest the 3D can or coffin group may be, in world units measured from its children's box
	/// colliders, before ResizeView shrinks the container.
	/// </summary>
	[SerializeField] private float max3DViewBoundWidth = 4f;

	[SerializeField] private Transform canViewContainer;
	[SerializeField] private Transform coffinViewContainer;
	[SerializeField] private Image divider;
	[SerializeField] private ParticleSystem packBackGlow;
	[SerializeField] private Text titleText;
	[SerializeField] private Text loseTipText;
	/// <summary>
	/// Coffins still waiting to be opened; OpenCoffin removes each one as it opens, so the
	/// all-revealed check only looks at the ones left.
	/// </summary>
	private readonly List<VictoryCoffinView> coffinViews = new List<VictoryCoffinView>();

	private BattleVictory battleVictory;
	/// <summary>
	/// Set on destroy so XP bar and level-up callbacks that arrive afterwards return without
	/// touching destroyed views.
	/// </summary>
	private bool destroyed;
	private Dictionary<CanType, Can> canSlots;

	private bool hideGetAllButton;

	/// <summary>
	/// Once the get-all button sets this, each can that finishes its appear animation opens itself,
	/// and the get-all button stays hidden.
	/// </summary>
	private bool getAll;
	/// <summary>
	/// Next horizontal slot for InstantiateCanView; it only grows, by one for each placed can.
	/// </summary>
	private int slotIndex;
	private AudioSourceGroup canRevealGroup;
	private AudioSourceGroup coffinRevealGroup;
	private bool isVictory;

	private int UnopenedCanCount {
		// Counts cans not yet opened, including any whose view is still hidden; a nonzero count
		// keeps the OK button hidden.
		get { return canSlots.Values.Count(canSlot => !canSlot.HasBeenOpened); }
	}

	public override void Awake() {
		base.Awake();

		// This panel's particles are pooled under their own group, so OnDestroy can clear them all
		// in one call.
		ParticleSystemPool.Instance.AddPrepopulatedParticles(new VictoryPanelParticleGroup());

		loseTipText.gameObject.SetActive(false);

		canRevealGroup = new AudioSourceGroup("sfx_reveal", 1);
		coffinRevealGroup = new AudioSourceGroup("sfx_coffin_reveal", 1);

		// hide buttons
		getAllButton.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);

		mainPack.gameObject.SetActive(false);
		videoReplayButton.gameObject.SetActive(false);

		victoryXpBar.gameObject.SetActive(false);

		divider.gameObject.SetActive(false);

		// Popups are held back while the panel is up; OnDestroy releases them.
		ViewUtils.DeferPopups();

		// Cans and coffins report taps through these global events, passing themselves as the
		// source, so OnDestroy must remove both listeners.
		EventManager.AddListener("MachineViewEvent.CAN_DROP_TAP", OnCanTap);
		EventManager.AddListener("MachineViewEvent.COFFIN_DROP_TAP", OnCoffinTap);
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		destroyed = true;
		ParticleSystemPool.Instance.ClearGroup(ParticlePoolGroupType.VictoryPanel);
		// Stops any tweens still targeting the panel so none run against it after destruction.
		Go.killAllTweensWithTarget(this);

		EventManager.RemoveListener("MachineViewEvent.CAN_DROP_TAP", OnCanTap);
		EventManager.RemoveListener("MachineViewEvent.COFFIN_DROP_TAP", OnCoffinTap);

		if (canRevealGroup != null) {
			canRevealGroup.Dispose();
		}
		if (coffinRevealGroup != null) {
			coffinRevealGroup.Dispose();
		}

		// Releases the popups deferred in Awake. If one is waiting it is shown; otherwise the app
		// tries a review prompt instead.
		if (ViewUtils.HasDeferredPopups) {
			ViewUtils.UndeferPopups();
			ViewUtils.ShowDeferredPopup();
		} else {
			ViewUtils.UndeferPopups();
			NativeOSUtils.TryAskForReview();
		}
	}

	/// <summary>
	/// Loss setup: it adds only an oil can (when the mission gave oil) plus coffins from encounters
	/// already passed. There is no XP can, so the XP bar is never played.
	/// </summary>
	public void Init(BattleLoss battleLoss) {
		titleText.text = LocalisationManager.Get("victory_panel_lose_title");
		isVictory = false;

		showAllDecoration = false;
		// A BattleLoss is stored in the battleVictory field, which the assignment shows is a
		// BattleVictory, so the preload methods read it the same way.
		battleVictory = battleLoss;

		Mission mission = battleVictory._Mission;
		canSlots = new Dictionary<CanType, Can>();
		if (mission.Oil > 0) {
			canSlots[CanType.Oil] = new Can("+" + mission.Oil, true);
		}

		PreloadCans();
		PreloadCoffins();

		var tips = AppModel.Instance.GetStaticModel<SMTip>().Values.ToList();
		// Picks one tip at random by scaling Random.value by the number of tips.
		loseTipText.text = LocalisationManager.Get(tips[Mathf.FloorToInt(UnityEngine.Random.value * tips.Count)]._locale.Id);

		victoryLevelUpView.Hide();

		// Runs the button check at once, since no XP animation will call it later on this path.
		OnXPComplete();
		packContentGroup.alpha = 0f;
	}

	/// <summary>
	/// Victory setup: the XP can is always added, the oil, cobalt and infamy cans only for positive
	/// amounts, and the energy can only when the user's level rose.
	/// </summary>
	public void Init(BattleVictory battleVictory) {

		titleText.text = LocalisationManager.Get("battle_victory_title");
		isVictory = true;

		this.battleVictory = battleVictory;

		Mission mission = battleVictory._Mission;
		canSlots = new Dictionary<CanType, Can>();
		canSlots[CanType.XP] = new Can("XP", true);
		if (mission.Oil > 0) {
			canSlots[CanType.Oil] = new Can("+" + mission.Oil, true);
		}
		if (mission.Cobalt > 0) {
			canSlots[CanType.Cobalt] = new Can("+" + mission.Cobalt, true);
		}

		int totalInfamy = AppModel.Instance._User.Infamy;
		// Example: infamy of 120 before the battle and 150 now gives a "+30" can; no gain gives no
		// can.
		int earnedInfamy = totalInfamy - battleVictory.PreviousUserInfamy;
		if (earnedInfamy > 0) {
			canSlots[CanType.Infamy] = new Can("+" + earnedInfamy, true);
		}

		int levelDelta = AppModel.Instance._User.Level - battleVictory.PreviousUserLevel;
		if (levelDelta > 0) {
			// The energy can is the only one created with appearImmediately false; ShowEnergyCan
			// brings it in after the level-up view completes.
			canSlots[CanType.Energy] = new Can(LocalisationManager.Get("refilled").ToTitleCase(), false);
		}

		PreloadCans();
		PreloadCoffins();

		victoryXpBar.Init(battleVictory);

		victoryLevelUpView.Hide();

		packContentGroup.alpha = 0f;
	}

	/// <summary>
	/// Creates one hidden coffin for each outlaw drop index of each encounter. On a loss, only
	/// encounters before CurrentEncounterIndex count: a loss at index 2 preloads coffins for
	/// encounters 0 and 1.
	/// </summary>
	private void PreloadCoffins() {
		Mission mission = battleVictory._Mission;
		List<string> previousOutlawIds = battleVictory.PreviousOwnedOutlawIds;
		SMEncounter[] encounters = mission.Encounters;
		for (int i = 0; i < encounters.Length; i++) {
			if (isVictory || (i < mission.CurrentEncounterIndex)) {
				SMEncounter encounter = encounters[i];
				List<SMDropPoolOutlaw> dropPool = mission.GetDropPoolOutlaws(encounter.Id);
				int[] dropIndexes = mission.GetOutlawDropIndexes(encounter.Id);

				foreach (int index in dropIndexes) {
					SMDropPoolOutlaw dropRef = dropPool[index];
					VictoryCoffinView view = GameObjectUtils.InstantiatePrefab<VictoryCoffinView>("Area/AreaVictoryCoffin", "AreaVictoryCoffin", coffinViewContainer);
					view.gameObject.SetActive(false);
					// The second argument flags outlaws the user did not own before the battle.
					view.Init(dropRef, !previousOutlawIds.Contains(dropRef._dropOutlaw.Id), coffinRevealGroup);
					coffinViews.Add(view);
				}
			}
		}
	}

	/// <summary>
	/// Each can type picks its prefab by name, so CanType.Oil loads "Shared/CanOil". The view is
	/// stored on its Can, so later steps reuse it instead of instantiating again.
	/// </summary>
	private void PreloadCans() {
		foreach (KeyValuePair<CanType, Can> pair in canSlots) {
			string prefabPath = string.Format("Shared/Can{0}", pair.Key);

			CanView view = GameObjectUtils.InstantiatePrefab<CanView>(prefabPath, prefabPath, canViewContainer, false);
			view.gameObject.SetActive(false);

			pair.Value.canView = view;
			view.AddContent(pair.Key.ToString(), pair.Value.content);
		}
	}

	private void InitCans() {
		foreach (KeyValuePair<CanType, Can> pair in canSlots) {
			InstantiateCanView(pair.Key, pair.Value);
		}
	}

	private void InitCoffins() {
		foreach (VictoryCoffinView view in coffinViews) {
			view.Appear();
		}
	}

	/// <summary>
	/// Lays the coffins out in a grid centred on the container: fewer than 8 coffins use 4 columns,
	/// otherwise half the count rounded up. With 5 coffins that gives 4 columns and 2 rows; row 0
	/// sits at +0.5 coffinOffset.y and starts at x = -1.5 coffinOffset.x, and the fifth coffin
	/// starts row 1 at that same x. With 3 coffins it gives one row of 3 starting at
	/// -coffinOffset.x.
	/// </summary>
	private void PositionCoffins() {
		int len = coffinViewContainer.childCount;
		int columns = len < 8 ? 4 : Mathf.CeilToInt(len / 2f);
		int rows = Mathf.CeilToInt(Mathf.Max(len / (float) columns));
		int columnCount = Mathf.Min(len, columns);
		Vector2 offset = new Vector2(-coffinOffset.x * 0.5f * (columnCount - 1), coffinOffset.y * 0.5f * (rows - 1));

		int i = 0;
		int currentRow = -1;
		while (i < len) {
			int currentColumn = i % columnCount;

			if (currentColumn == 0) {
				currentRow++;
			}

			Transform trans = coffinViewContainer.GetChild(i);
			trans.transform.localPosition = new Vector3(offset.x + currentColumn * coffinOffset.x, offset.y - currentRow * coffinOffset.y, 0);

			i++;
		}
	}

	private void ResizeView(Transform container) {
		// The bounds start as a zero-size box at the origin, so the origin is always inside the
		// measured area.
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		BoxCollider[] boxColliders = container.GetComponentsInChildren<BoxCollider>();
		foreach (BoxCollider box in boxColliders) {
			bounds.Encapsulate(box.bounds);
		}

		// resize the container to fit within x bounds
		float scaleMultiplier = Math.Min(1, max3DViewBoundWidth / bounds.size.x);
		const float BASE_WIDTH = 640f;
		const float BASE_HEIGHT = 960f;

		float screenHeight = ViewUtils.ScreenHeight;
		float screenWidth = ViewUtils.ScreenWidth;

		// treat screen size as BASE width/height ratio
		float ratioDelta = (screenWidth * BASE_HEIGHT) / (screenHeight * BASE_WIDTH);
		scaleMultiplier *= ratioDelta;

		container.localScale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);
	}

	private void AddCanContentItem(CanType contentType, string contentAmount, Vector3 dropPosition) {
		MachineCanContentView contentView = GameObjectUtils.InstantiatePrefab<MachineCanContentView>(string.Format("Shared/CanContent{0}", contentType),
			"CanLabel", canContainer);
		contentView.SetLabel(contentAmount);
		AddContentItem(canContainer, contentView.gameObject, dropPosition);
	}

	/// <summary>
	/// Builds a display-only UserOutlaw with an empty id, the XP required for the outlaw's base
	/// level and max XP tier, and the dropped level. It then places that outlaw's card over the
	/// coffin's drop point.
	/// </summary>
	private void AddCoffinContentItem(SMDropPoolOutlaw dropPoolOutlaw, Vector3 dropPosition) {
		SMOutlaw dropOutlaw = dropPoolOutlaw._dropOutlaw;
		int xp = StaticModelUtils.GetRequiredXPForOutlawLevel(dropOutlaw.levelBase, dropOutlaw.maxXPTier);

		UserOutlaw userOutlaw = new UserOutlaw(String.Empty, dropOutlaw, xp, dropPoolOutlaw.dropOutlawLevel, 0);
		OutlawCardView outlawCardView = ViewUtils.InstantiateSharedOutlawCard(userOutlaw, coffinContainer);
		outlawCardView.SetCustomData(userOutlaw);
		outlawCardView.SetTextLevel(userOutlaw.Level);
		AddContentItem(coffinContainer, outlawCardView.gameObject, dropPosition);
	}

	/// <summary>
	/// Moves a 2D item over a 3D drop point. The point is projected to screen space with the camera
	/// named "VictoryPanel3DCamera", then into the container's local space through Camera.main.
	/// </summary>
	private void AddContentItem(RectTransform container, GameObject target, Vector3 position) {
		Vector3 point = GameObject.Find("VictoryPanel3DCamera").GetComponent<Camera>().WorldToScreenPoint(position);
		Vector2 localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(container, point, Camera.main, out localPosition);
		target.GetComponent<RectTransform>().anchoredPosition = localPosition;
	}

	/// <summary>
	/// Plays the energy can's appear and slides it in over 0.4 seconds from energyCanStartPosition
	/// with a quad-out ease. It needs the energy slot, which exists only when the level rose.
	/// </summary>
	private void ShowEnergyCan() {
		CanView energyCanView = canSlots[CanType.Energy].canView;
		energyCanView.Appear();
		GoTween tween = energyCanView.transform.localPositionFrom(0.4f, energyCanStartPosition);
		tween.easeType = GoEaseType.QuadOut;
	}

	/// <summary>
	/// Subscribes the tap handler, pops the pack in from zero scale over 0.25 seconds and starts
	/// the back glow. The XP bar is shown only on a victory.
	/// </summary>
	private void ShowMainPack() {
		mainPack._OnMouseDown += OnMainPackMouseDown;

		GoTween scaleTween = mainPack.transform.scaleFrom(0.25f, Vector3.zero);
		scaleTween.setOnCompleteHandler(OnMainPackScaleTweenComplete);

		mainPack.gameObject.SetActive(true);

		packBackGlow.Play();

		if (isVictory) {
			victoryXpBar.Show();
		}
	}

	private void OnMainPackScaleTweenComplete(AbstractGoTween tween) {
		tween.destroy();
		// The pack's Animator is enabled only after the scale tween has finished and been
		// destroyed.
		mainPack.GetComponent<Animator>().enabled = true;
	}

	private void ShowPackContent() {
		if (!isVictory) {
			loseTipText.gameObject.SetActive(true);
		}

		packBackGlow.Stop(true);
		packContentGroup.alphaTo(packRevealDuration, 1f);

		getAllButton.gameObject.SetActive(true);

		divider.gameObject.SetActive(true);

		InitCoffins();
		// Coffins are positioned before ResizeView, because it measures the children's collider
		// bounds where they stand; the cans are likewise placed by InitCans before their resize.
		PositionCoffins();
		ResizeView(coffinViewContainer);

		InitCans();
		ResizeView(canViewContainer);
	}

	/// <summary>
	/// Clears the main pack reference and plays the XP bar. Its completion reruns the button check,
	/// and its level-up trigger starts the level-up view.
	/// </summary>
	private void ShowXP() {
		mainPack = null;

		victoryXpBar.Play();
		victoryXpBar.OnComplete = OnXPComplete;
		victoryXpBar.OnLevelUpTrigger = OnLevelUpTrigger;
	}

	/// <summary>
	/// Rewards count as all revealed only when every remaining coffin is revealed, no can is
	/// unopened and no level-up animation is still running. OK then shows; otherwise get-all shows
	/// unless it was already pressed. Video replay is always hidden here.
	/// </summary>
	private void CheckAllRewardsRevealed() {
		bool allRevealed = true;
		foreach (VictoryRewardView view in coffinViews) {
			if (!view.Revealed) {
				allRevealed = false;
				break;
			}
		}
		if (allRevealed)
		{
			if (UnopenedCanCount > 0)
			{
				allRevealed = false;
			}
			if (victoryXpBar.levelUp && !victoryXpBar.animationComplete)
			{
				allRevealed = false;
			}
		}
		getAllButton.gameObject.SetActive(!allRevealed && !getAll);
		okButton.gameObject.SetActive(allRevealed);
		videoReplayButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits 0.5 s, then plays the reveal sound and explosion at the can. After another 0.1 s it
	/// drops the content label; the XP can also starts the XP bar.
	/// </summary>
	private System.Collections.IEnumerator OpenCan(CanView canView) {
		yield return new WaitForSeconds(0.5f);
		Vector3 dropPosition = canView.transform.position;
		canRevealGroup.Play();
		CreateCanExplosionEffect(canView, dropPosition);
		yield return new WaitForSeconds(0.1f);
		AddCanContentItem(canView.canType, canView.Content, dropPosition);
		if (canView.canType == CanType.XP) {
			ShowXP();
		}
		// The slot is marked opened and its view reference cleared before the button check, so
		// UnopenedCanCount already excludes this can.
		Can canRef = canSlots[canView.canType];
		canRef.RemoveCanView();
		canRef.HasBeenOpened = true;
		Destroy(canView.gameObject);
		CheckAllRewardsRevealed();
	}

	/// <summary>
	/// Waits one frame, then explodes the coffin and places its outlaw card. The coffin is removed
	/// from coffinViews before the button check runs.
	/// </summary>
	private System.Collections.IEnumerator OpenCoffin(VictoryCoffinView victoryCoffinView) {
		yield return null;
		Vector3 dropPosition = victoryCoffinView.transform.position;
		canRevealGroup.Play();
		CreateCoffinExplosionEffect(victoryCoffinView, dropPosition);
		AddCoffinContentItem(victoryCoffinView.DropPoolOutlaw, dropPosition);
		coffinViews.Remove(victoryCoffinView);
		// The outlaw info panel is skipped when get-all set SkipShowOutlawInfoPanel. Otherwise the
		// coffin is destroyed behind a flash and the panel opens one second later, built at the
		// outlaw's base level rather than the dropped level.
		if (victoryCoffinView.ShowInfoPanel && !victoryCoffinView.SkipShowOutlawInfoPanel) {
			SMOutlaw dropOutlaw = victoryCoffinView.DropPoolOutlaw._dropOutlaw;
			int xp = StaticModelUtils.GetRequiredXPForOutlawLevel(dropOutlaw.levelBase, dropOutlaw.maxXPTier);
			UserOutlaw userOutlaw = new UserOutlaw(String.Empty, dropOutlaw, xp, dropOutlaw.levelBase, 0);
			ViewUtils.ShowFlashPanel();
			Destroy(victoryCoffinView.gameObject);
			yield return new WaitForSeconds(1f);
			App.Instance.ShowOutlawInfoPanel(userOutlaw, true);
		}
		else {
			Destroy(victoryCoffinView.gameObject);
		}
		PlatformSocialManager.IncrementEvent("YOUR_ACHIEVEMENT_ID", 1);
		CheckAllRewardsRevealed();
	}

	private void InstantiateCanView(CanType type, Can can) {
		// Starts the appear sound only when it is not already playing, so placing several cans
		// does not stack copies.
		if (AudioManager.Instance.GetPlayingSource("sfx_coffin_appear") == null) {
			AudioManager.Instance.PlayEffect("sfx_coffin_appear", true);
		}

		CanView view = can.canView;
		view.AppearAnimationComplete += OnCanAppearComplete;
		view.gameObject.layer = LayerMask.NameToLayer("Victory3D");
		view.transform.localScale = canScale;
		bool hasExistingCanView = false;
		// A new can copies the rotation of the first can already placed; when none is placed yet
		// it uses firstCanRotation.
		foreach (Can otherCan in canSlots.Values) {
			if (otherCan.HasCanView && otherCan.InUse) {
				view.transform.rotation = otherCan.canView.transform.rotation;
				hasExistingCanView = true;
				break;
			}
		}
		if (!hasExistingCanView) {
			view.transform.localEulerAngles = firstCanRotation;
		}

		can.canView = view;
		can.InUse = true;

		// Centres the cans in one row: with 3 cans and canOffset.x of 2, they land at x = -2, 0
		// and 2.
		Vector2 offset = new Vector2(-canOffset.x * 0.5f * (canSlots.Count - 1), 0);
		view.transform.localPosition = new Vector3(offset.x + slotIndex * canOffset.x, 0, 0);
		view.Init(can.appearImmediately);
		slotIndex++;
	}

	/// <summary>
	/// After get-all, cans open as soon as they finish appearing, which covers cans still animating
	/// when RevealAll ran. The handler is removed in both cases.
	/// </summary>
	private void OnCanAppearComplete(CanView canView) {
		if (getAll) {
			canView.Open();
		}
		canView.AppearAnimationComplete -= OnCanAppearComplete;
	}

	/// <summary>
	/// Reveals every remaining coffin without info panels, and opens every can that is unopened,
	/// has a view and is not hidden. Hidden cans are left for OnCanAppearComplete.
	/// </summary>
	private void RevealAll() {
		foreach (VictoryCoffinView view in coffinViews) {
			if (view is VictoryCoffinView) {
				view.SkipShowOutlawInfoPanel = true;
			}
			view.Reveal();
		}
		foreach (Can can in canSlots.Values) {
			if (!can.HasBeenOpened && can.HasCanView && !can.canView.Hidden) {
				can.canView.Open();
			}
		}
	}

	private void OnLevelUpTrigger() {
		if (destroyed) {
			return;
		}
		victoryLevelUpView.Init(battleVictory);
		victoryLevelUpView.OnComplete += OnLevelUpComplete;
	}

	/// <summary>
	/// After the level-up view completes, the energy can appears and the buttons are rechecked.
	/// </summary>
	private void OnLevelUpComplete() {
		if (destroyed) {
			return;
		}
		victoryLevelUpView.OnComplete -= OnLevelUpComplete;
		ShowEnergyCan();
		CheckAllRewardsRevealed();
	}

	private void OnCanTap(object source, Dictionary<string, object> data) {
		// The event source is the tapped view; the coroutine runs on CoroutineManager rather than
		// on this panel.
		CoroutineManager.Instance.ExternalStartCoroutine(OpenCan(source as CanView));
	}

	private void OnCoffinTap(object source, Dictionary<string, object> data) {
		CoroutineManager.Instance.ExternalStartCoroutine(OpenCoffin(source as VictoryCoffinView));
	}

	private static void CreateCanExplosionEffect(CanView canView, Vector3 dropPosition) {
		CreateExplosionEffect(canView.transform, dropPosition);
	}

	private static void CreateCoffinExplosionEffect(VictoryCoffinView coffinView, Vector3 dropPosition) {
		CreateExplosionEffect(coffinView.transform, dropPosition);
	}

	private static void CreateExplosionEffect(Transform target, Vector3 dropPosition) {
		PooledParticleSystem system = ParticleSystemPool.Instance.GetParticleSystem("Shared/CanExplosion", target.parent,
			ParticlePoolGroupType.VictoryPanel);
		system.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Victory3D"));
		system.transform.position = dropPosition;
	}

	#region inherited

	protected override void OnInnerPanelScaleTweenComplete(AbstractGoTween tween) {
		// The base panel finishing its scale-in is the point at which the main pack appears.
		ShowMainPack();
	}

	protected override void OnAppearComplete() {
	}

	#endregion

	#region callbacks

	/// <summary>
	/// Detaches the handler so the pack responds once, then plays the pack effect and sounds. The
	/// pack is destroyed after 0.5 s, and the content shows after delayBeforeShowingPackContent.
	/// </summary>
	private void OnMainPackMouseDown(GameObject source) {
		mainPack.GetComponent<Animator>().enabled = false;
		mainPack._OnMouseDown -= OnMainPackMouseDown;
		PooledParticleSystem system = ParticleSystemPool.Instance.GetParticleSystem("Area/VictoryPackEffect", contentContainer,
			ParticlePoolGroupType.VictoryPanel);
		system.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Victory3D"));
		AudioManager.Instance.PlayEffect("sfx_action", false);
		AudioManager.Instance.Execute(new PlayDelayed(AudioChannel.Effects, "sfx_pack_reveal", 0.5f));
		Destroy(mainPack.gameObject, 0.5f);

		CoroutineManager.Instance.DelayCall(ShowPackContent, delayBeforeShowingPackContent);
	}

	private void OnXPComplete() {
		if (destroyed) {
			return;
		}
		CheckAllRewardsRevealed();
	}

	public void OnGetAllButtonClick() {
		getAll = true;
		getAllButton.gameObject.SetActive(false);
		RevealAll();
	}

	public void OnCloseButtonClick() {
		// Disables the close button so it cannot be pressed again while the panel is being
		// destroyed. It then notifies listeners; OnDestroy releases the deferred popups.
		ViewUtils.SetButtonInteractable(closeButton, false, false);
		EventManager.DispatchEvent(this, "AppEvent.WAR_INFO_UPDATED", null);
		EventManager.DispatchEvent(this, "AreaViewEvent.VICTORY_PANEL_CLOSED", null);
		Destroy(gameObject);
	}

	public void OnOkButtonClick() {
		OnCloseButtonClick();
	}

	#endregion

	/// <summary>
	/// State for one reward can: its label text, whether it appears immediately, its preloaded
	/// view, whether it has been placed (InUse) and whether it has been opened.
	/// </summary>
	private class Can {
		public bool InUse;

		public CanView canView;
		public bool HasBeenOpened;

		public string content;
		public bool appearImmediately;

		public Can(string content, bool appearImmediately) {
			this.content = content;
			this.appearImmediately = appearImmediately;
		}

		public bool HasCanView {
			get { return canView != null; }
		}

		public void RemoveCanView() {
			canView = null;
		}
	}
}
