/*
 * Holds the lottery screen's three machine buttons and two rooster counters, turning buttons on or
 * off one at a time or all together.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotteryView : MonoBehaviour
{
	public Button 					basicMachineButton;
	public Button					premiumMachineButton;
	public RoosterView				basicRooster;
	public RoosterView				premiumRooster;
	public Button					ironLotteryButton;

	public void DisableQuickDraw()
	{
		ViewUtils.SetButtonInteractable(basicMachineButton, false);
	}

	public void DisablePremium()
	{
		ViewUtils.SetButtonInteractable(premiumMachineButton, false);
	}

	public void DisableIronLottery()
	{
		ViewUtils.SetButtonInteractable(ironLotteryButton, false);
	}

	public void Disable()
	{
		DisableQuickDraw();
		DisablePremium();
		DisableIronLottery();
	}

	public void EnableQuickDraw()
	{
		// Quick draw is turned on only while the guild button is not locked. The other two buttons
		// are turned on without a condition.
		if (!GuildButton.Instance.IsLocked())
		{
			ViewUtils.SetButtonInteractable(basicMachineButton, true);
		}
	}

	public void EnablePremium()
	{
		ViewUtils.SetButtonInteractable(premiumMachineButton, true);
	}
	public void EnableIronLottery()
	{
		ViewUtils.SetButtonInteractable(ironLotteryButton, true);
	}

	public void Enable()
	{
		EnableQuickDraw();
		EnablePremium();
		EnableIronLottery();
	}

	/// <summary>
	/// Each rooster has a counter that can be set or hidden separately.
	/// </summary>
	public void SetPremiumRooster(int premiumRoosterCount)
	{
		premiumRooster.SetCount(premiumRoosterCount);
	}
	
	public void ClearPremiumRooster()
	{
		premiumRooster.Hide();
	}
	
	public void SetBasicRooster(int basicRoosterCount)
	{
		basicRooster.SetCount(basicRoosterCount);
	}
	
	public void ClearBasicRooster()
	{
		basicRooster.Hide();
	}
}
