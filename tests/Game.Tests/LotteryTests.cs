/*
 * Drives the lottery, the shop with its store purchases, the video ad and the daily reward through
 * a running GameSession against the stub server, checking both the server's stored UserState and
 * the client's AppModel. Each fact passes its job's name to Isolated.Run. A job first calls
 * StartInArea, which creates and prepares the server user, puts its private id in PlayerPrefs and
 * starts the game up to the AREA scene. The job then opens scenes with the helpers and waits on
 * scene changes, drops or prompts with RunUntil, since the game's effects arrive over later
 * frames.
 */
using System.Collections.Generic;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// The machines (lottery), the shop and its store purchases, video ads and daily rewards.
public class LotteryTests
{
	[Fact] public void BasicMachineSpendsGuildTokensAndItsDropsOpenToTheOutlawsGiven() { Isolated.Run(typeof(LotteryTests), nameof(BasicMachine)); }
	[Fact] public void PremiumMachineSpendsTheAdminCobaltCostAndDropsAPack() { Isolated.Run(typeof(LotteryTests), nameof(PremiumMachine)); }
	[Fact] public void ShopListsTheStoreItemsTheStoreAnswersUnpaidAndACompletedPurchaseIsValidated() { Isolated.Run(typeof(LotteryTests), nameof(ShopPurchase)); }
	[Fact] public void VideoAdOfAZoneTheAdsDoNotKnowSaysNoAdIsAvailable() { Isolated.Run(typeof(LotteryTests), nameof(VideoAd)); }
	[Fact] public void DailyRewardPanelShowsTheDaysRewardAndItsPopUpGivesIt() { Isolated.Run(typeof(LotteryTests), nameof(DailyReward)); }
	[Fact] public void PendingPurchaseIsValidatedAtTheNextStart() { Isolated.Run(typeof(LotteryTests), nameof(PendingPurchase)); }
	[Fact] public void PendingPurchaseRefusedByTheServerStaysPendingAndTheGameStarts() { Isolated.Run(typeof(LotteryTests), nameof(PendingPurchaseRefused)); }
	[Fact] public void ReceiptValidatedTwiceIsRefusedAndTheUserIsTold() { Isolated.Run(typeof(LotteryTests), nameof(ReceiptTwice)); }
	[Fact] public void PremiumMachineWithTooLittleCobaltOffersTheShop() { Isolated.Run(typeof(LotteryTests), nameof(PremiumTooLittle)); }
	[Fact] public void MachinePlayTheServerRefusesShowsAnErrorAndEnablesTheMachineAgain() { Isolated.Run(typeof(LotteryTests), nameof(BasicRefused)); }

	////////////////////
	// JOBS
	////////////////////

	public static void BasicMachine()
	{
		using (GameSession session = new GameSession())
		{
			// 25 tokens and 20 cobalt: two basic spins cost 10 each, leaving 25 - 20 = 5.
			UserState stored = StartInArea(session, 25, 20);
			LotterySceneRoot lottery = OpenLottery(session);
			Assert.True(lottery.lotteryView.basicMachineButton.interactable);
			Assert.True(lottery.lotteryView.premiumMachineButton.interactable);

			MachineView machine = OpenMachine(session, lottery.OnBasicMachineButtonClick);
			// The basic cost label reads 10 for one spin and rises by 10 for each spin added.
			Assert.Equal("10", machine.buttonBasicView.textGuildTokens.text);
			machine.buttonBasicView.OnAddSpinButtonClick();
			Assert.Equal("20", machine.buttonBasicView.textGuildTokens.text);
			machine.buttonBasicView.OnPlayButtonClick();
			// Both spins must have produced a drop, a coffin or a can, before the token counts are
			// checked.
			session.RunUntil(() => DropCount() == 2);
			Assert.Equal(5, stored.GuildTokens);
			Assert.Equal(5, AppModel.Instance._User.GuildTokens);

			// The drops' appear animations end, then OPEN ALL opens them one by one.
			session.RunUntil(() => machine.openAllButton.gameObject.activeSelf);
			// What the opened drops show before the machine clears them: outlaw cards and can contents.
			// An outlaw the user gets for the first time is revealed in the info panel, which the user closes.
			HashSet<OutlawCardView> cards = new HashSet<OutlawCardView>();
			Dictionary<MachineCanContentView, string> cans = new Dictionary<MachineCanContentView, string>();
			HashSet<string> firstTimes = new HashSet<string>();
			HashSet<OutlawCardView> panelCards = new HashSet<OutlawCardView>();
			bool revealed = false;
			// The REVEALED event ends the wait below, so it is listened to before OPEN ALL is
			// pressed.
			EventManager.AddListener("MachineEvent.REVEALED", (source, data) => revealed = true);
			Object.FindObjectOfType<MachineSceneRoot>().OnOpenAllPressed();
			// Each frame this closes every open outlaw info panel, noting outlaws it flags as new,
			// and records the drop cards and can labels on screen; cards seen inside a panel are
			// kept out of the drop cards.
			session.RunUntil(() =>
			{
				foreach (OutlawInfoPanel panel in Object.FindObjectsOfType<OutlawInfoPanel>())
				{
					if (panel.newOutlawIndicator.activeSelf)
					{
						// The first-time set holds outlaw ids, so an outlaw won by both drops
						// counts once.
						firstTimes.Add((panel.outlawCardView.CustomData as UserOutlaw).Outlaw.Id);
					}
					panelCards.Add(panel.outlawCardView);
					panel.OnCloseButtonClick();
				}
				cards.UnionWith(Object.FindObjectsOfType<OutlawCardView>().Except(panelCards));
				foreach (MachineCanContentView can in Object.FindObjectsOfType<MachineCanContentView>())
				{
					// TryAdd keeps the label a can showed when first seen, over later frames.
					cans.TryAdd(can, can.GetComponentInChildren<UnityEngine.UI.Text>().text);
				}
				return revealed;
			});

			// Each outlaw the server stored must appear as exactly one opened card.
			Assert.Equal(stored.Outlaws.Select(o => o.OutlawId).OrderBy(id => id), cards.Select(c => (c.CustomData as UserOutlaw).Outlaw.Id).OrderBy(id => id));
			Assert.Equal(stored.Outlaws.Select(o => o.OutlawId).Distinct().OrderBy(id => id), firstTimes.OrderBy(id => id));
			Assert.Equal(2, cards.Count + cans.Count);
			// The can labels read like "+300"; their sum must equal the oil gained over the 500
			// the test takes as the user's starting oil plus the cobalt gained over the starting
			// 20.
			Assert.Equal(stored.Oil - 500 + stored.Cobalt - 20, cans.Values.Sum(label => int.Parse(label.TrimStart('+'))));
			Assert.False(machine.buttonBasicView.playButton.interactable);
		}
	}

	public static void PremiumMachine()
	{
		using (GameSession session = new GameSession())
		{
			// 30 cobalt pays exactly one premium play, so the user's cobalt afterwards comes only
			// from what the pack drops.
			UserState stored = StartInArea(session, 0, 30);
			MachineView machine = OpenMachine(session, OpenLottery(session).OnPremiumMachineButtonClick);
			Assert.Equal("30", machine.buttonPremiumView.textCobalt.text);
			machine.buttonPremiumView.OnPlayButtonClick();
			session.RunUntil(() => Object.FindObjectOfType<MachinePackDropView>() != null);

			MachinePackDropView pack = Object.FindObjectOfType<MachinePackDropView>();
			// The pack is clicked through SendMessage only after a short run.
			session.Run(0.2f);
			pack.SendMessage("OnMouseDown");
			session.RunUntil(() => DropCount() == 1);
			MachineCanView can = Object.FindObjectOfType<MachineCanView>();
			// A can that is not a cobalt can, or no can at all, adds nothing, leaving 30 - 30 = 0.
			int dropped = can != null && can.ContentType == "Cobalt" ? int.Parse(can.Content) : 0;
			Assert.Equal(dropped, stored.Cobalt);
			Assert.Equal(stored.Cobalt, AppModel.Instance._User.Cobalt);
			// Every outlaw the server awarded must show as a coffin.
			Assert.Equal(stored.Outlaws.Count, Object.FindObjectsOfType<MachineCoffinDropView>().Length);
		}
	}

	public static void ShopPurchase()
	{
		using (GameSession session = new GameSession())
		{
			UserState stored = StartInArea(session, 0, 20);
			OpenShop(session);
			Dictionary<string, IAPItemView> items = Object.FindObjectsOfType<IAPItemView>().ToDictionary(v => v.name);
			// The shop lists exactly the three cobalt items, found by their object names.
			Assert.Equal(new[] { "ShopIAPItem_iap_cobalt_large", "ShopIAPItem_iap_cobalt_medium", "ShopIAPItem_iap_cobalt_small" }, items.Keys.OrderBy(k => k));
			IAPItemView medium = items["ShopIAPItem_iap_cobalt_medium"];
			Assert.Equal("Crate of Cobalt", medium.textName.text);
			Assert.Equal("4.99USD", medium.textPrice.text);
			Assert.Equal("300", medium.textQuantity.text);

			// The first buy is answered unpaid by the store, so the cancel prompt shows and the
			// button is enabled again.
			medium.OnBuyButtonClick();
			session.Run(0.5f);
			Assert.Equal("Purchase cancelled.", Prompt("IAPPurchaseCancelledPromptPopUp").textContent.text);
			Assert.True(medium.buyButton.interactable);

			// A completed purchase is then sent to the server with its receipt; medium gives 300,
			// so 20 + 300 = 320.
			Unibiller.CompletePurchaseForTest("iap_cobalt_medium", "receipt-1");
			session.RunUntil(() => Prompt("IAPPurchaseCompletePromptPopUp") != null);
			Assert.Equal(320, stored.Cobalt);
			Assert.Equal(320, AppModel.Instance._User.Cobalt);
			// Once validated, the purchase no longer stays in the persistent pending list.
			Assert.Empty(PersistentModelManager.persistentModel.pendingIAPPurchases);
		}
	}

	public static void VideoAd()
	{
		using (GameSession session = new GameSession())
		{
			StartInArea(session, 0, 20);
			// The video zone is replaced through the debug console before the iron lottery panel
			// opens.
			Assert.True(Opencoding.Console.DebugConsole.RunCommand("SetConfigString fuseVideoZone \"\""));
			OpenLottery(session).OnIronLotteryButtonClick();
			session.Run(0.5f);
			Object.FindObjectOfType<VideoAdPanel>().ViewVideo();
			session.Run(0.5f);
			Assert.Equal("No video is available right now.", Prompt("ErrorPopUp").textContent.text);
		}
	}

	public static void DailyReward()
	{
		// The server's clock a second before midnight: the user made then returns on the next day.
		using (GameSession session = new GameSession(serverOptions: "--clock 2030-01-01T23:59:59"))
		{
			// The setup blocks until the server's clock passes midnight into the day after the
			// user's reward day, so the reward is due when the game starts.
			UserState stored = StartInArea(session, 0, 20, user => System.Threading.SpinWait.SpinUntil(() => session.Server.State.Now.Date > user.DailyRewardDay));
			DailyRewardGridItem[] items = Object.FindObjectsOfType<DailyRewardGridItem>().Where(i => i.name.StartsWith("RewardItem_")).ToArray();
			Assert.Equal(7, items.Length);
			// Seven reward items are shown and the first is the active one.
			Assert.Equal("RewardItem_daily_reward_1", items.Single(i => i.IsActiveItem).name);

			session.RunUntil(() => Object.FindObjectOfType<CanView>() != null);
			DailyRewardCanPopUp popUp = Object.FindObjectOfType<DailyRewardCanPopUp>();
			session.Run(0.5f);
			Object.FindObjectOfType<CanView>().SendMessage("OnMouseDown");
			// The pop-up object compares equal to null once Unity destroys it after the can is
			// clicked.
			session.RunUntil(() => popUp == null);
			Assert.True(Object.FindObjectsOfType<UnityEngine.UI.Button>().Any(b => b.name == "okButton" && b.interactable));
			Assert.Equal(1000, stored.Oil);
			Assert.Equal(1000, AppModel.Instance._User.Oil);
			Assert.Equal(1, stored.DailyRewardIndex);
		}
	}

	////////////////////
	// RULES AND ERRORS
	////////////////////

	public static void PendingPurchase()
	{
		using (GameSession session = new GameSession())
		{
			// The pending purchase is saved before the start, as if left by an earlier run; the
			// small item's 50 cobalt gives 20 + 50 = 70.
			SavePendingPurchase("iap_cobalt_small", "receipt-2");
			UserState stored = StartInArea(session, 0, 20);
			Assert.Equal(70, stored.Cobalt);
			Assert.Equal(70, AppModel.Instance._User.Cobalt);
			Assert.Empty(PersistentModelManager.persistentModel.pendingIAPPurchases);
		}
	}

	public static void PendingPurchaseRefused()
	{
		using (GameSession session = new GameSession())
		{
			// The server refuses the unknown item, so cobalt stays at 20 and the purchase stays
			// saved for a later start.
			SavePendingPurchase("iap_unknown", "receipt-3");
			UserState stored = StartInArea(session, 0, 20);
			Assert.Equal(20, stored.Cobalt);
			Assert.Single(PersistentModelManager.persistentModel.pendingIAPPurchases);
		}
	}

	public static void ReceiptTwice()
	{
		using (GameSession session = new GameSession())
		{
			UserState stored = StartInArea(session, 0, 20);
			// The receipt is recorded on the server before the purchase completes, so the server
			// sees it a second time.
			session.Server.State.IAPReceipts.Add("receipt-4");
			OpenShop(session);
			Unibiller.CompletePurchaseForTest("iap_cobalt_small", "receipt-4");
			session.RunUntil(() => Prompt("IAPPurchaseValidationFailedPromptPopUp") != null);
			Assert.Equal("The purchase could not be validated.", Prompt("IAPPurchaseValidationFailedPromptPopUp").textContent.text);
			Assert.Equal(20, stored.Cobalt);
			Assert.Equal(20, AppModel.Instance._User.Cobalt);
		}
	}

	public static void PremiumTooLittle()
	{
		using (GameSession session = new GameSession())
		{
			// 29 cobalt is one short of the premium cost of 30.
			UserState stored = StartInArea(session, 0, 29);
			MachineView machine = OpenMachine(session, OpenLottery(session).OnPremiumMachineButtonClick);
			machine.buttonPremiumView.OnPlayButtonClick();
			// The prompt is looked up at once, with no run in between, so it opens during the
			// click itself.
			PromptPopUpView prompt = Prompt(MachineSceneRoot.PREMIUM_MACHINE_GO_TO_SHOP_PROMPT_POP_UP_ID);
			Assert.Equal("Not enough cobalt. Visit the shop?", prompt.textContent.text);
			prompt.OnAcceptButtonClick();
			session.RunUntil(() => Engine.LoadedScene == (int)Scene.SHOP);
			Assert.Equal(29, stored.Cobalt);
		}
	}

	public static void BasicRefused()
	{
		using (GameSession session = new GameSession())
		{
			// 10 tokens let the client allow one basic play; the stored tokens are then zeroed so
			// only the server refuses it.
			UserState stored = StartInArea(session, 10, 20);
			MachineView machine = OpenMachine(session, OpenLottery(session).OnBasicMachineButtonClick);
			stored.GuildTokens = 0;
			machine.buttonBasicView.OnPlayButtonClick();
			session.RunUntil(() => Prompt("ErrorPopUp") != null);
			// After the refusal the play button is interactable again and no drop appeared.
			Assert.True(machine.buttonBasicView.playButton.interactable);
			Assert.Equal(0, DropCount());
		}
	}

	////////////////////
	// HELPERS
	////////////////////

	/// A returning user past the tutorial (its mission complete), at a level that opens the guild machine, with the given guild tokens and cobalt; the game started up to the AREA.
	private static UserState StartInArea(GameSession session, int guildTokens, int cobalt, System.Action<UserState> prepare = null)
	{
		// Each call creates a new server user, so every job starts from its own account.
		UserState stored = session.Server.State.CreateUser();
		stored.NameSelected = true;
		stored.StarterSelected = true;
		stored.TutorialComplete = true;
		stored.Missions.Add("m_tutorial_1");
		// The level comes from the client's admin model, so the guild machine is unlocked whatever
		// that level is.
		stored.Level = AppModel.Instance.AdminModel.guildUnlockLevel;
		stored.GuildTokens = guildTokens;
		stored.Cobalt = cobalt;
		// The optional callback runs after the defaults and before the start, so it can change any
		// stored field the start will read.
		if (prepare != null)
		{
			prepare(stored);
		}
		// The client finds this user at start through the private id in PlayerPrefs.
		PlayerPrefs.SetString("privateId", stored.PrivateId);
		session.Start();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
		// An extra second lets the AREA scene settle before the job clicks in it.
		session.Run(1f);
		return stored;
	}

	private static LotterySceneRoot OpenLottery(GameSession session)
	{
		UserBarView.Instance.OnLotteryButtonClick();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.LOTTERY);
		session.Run(0.5f);
		return Object.FindObjectOfType<LotterySceneRoot>();
	}

	private static MachineView OpenMachine(GameSession session, System.Action machineButtonClick)
	{
		machineButtonClick();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.MACHINE);
		session.Run(0.5f);
		return Object.FindObjectOfType<MachineView>();
	}

	private static void OpenShop(GameSession session)
	{
		UserBarView.Instance.cobaltContainer.OnIconButtonClick();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.SHOP);
		session.Run(0.5f);
	}

	/// A purchase the store completed in an earlier run whose validation did not finish.
	private static void SavePendingPurchase(string iAPItemId, string receipt)
	{
		PersistentModelManager.Init();
		PersistentModelManager.persistentModel.AddPendingIAPPurchase(iAPItemId, receipt);
		PersistentModelManager.Save();
	}

	private static IEnumerable<MonoBehaviour> Drops()
	{
		// The Cast gives both arrays one element type so they can be joined; a drop is either a
		// coffin or a can.
		return Object.FindObjectsOfType<MachineCoffinDropView>().Cast<MonoBehaviour>().Concat(Object.FindObjectsOfType<MachineCanView>());
	}

	private static int DropCount()
	{
		return Drops().Count();
	}

	private static PromptPopUpView Prompt(string id)
	{
		// Returns null when no prompt with that id is open, which the RunUntil waits rely on.
		return Object.FindObjectsOfType<PromptPopUpView>().FirstOrDefault(p => p.Id == id);
	}
}
