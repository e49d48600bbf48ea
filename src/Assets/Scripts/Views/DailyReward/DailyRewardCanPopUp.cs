/*
 * Shows a 3D can for a currency or XP daily reward and opens it when the can is tapped. Init
 * builds the can from a prefab path made from the can type, adds a back glow and hides the amount
 * label. A CAN_DROP_TAP event starts OpenCan on the shared CoroutineManager; OpenCan explodes the
 * can, reveals the amount and then calls PopUpComplete. OnDestroy stops that coroutine and removes
 * the listener and the glow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardCanPopUp : DailyRewardPopUpBase
{
	[SerializeField] Transform canContainer;
    [SerializeField] Text canRewardAmountText;

    private CanView canView;
	/// <summary>
	/// Holds the running OpenCan coroutine so OnDestroy can stop it; OpenCan sets it back to null
	/// when it finishes.
	/// </summary>
	private Coroutine openCanCoroutine;
    GoTweenChain appearTween;

    private GameObject backGlow;

	public override void Init (SMDailyReward smDailyReward)
	{
        // The reward's currency string becomes the can type, so its value must match an existing
        // "Shared/Can..." prefab.
        Init(smDailyReward.currency, smDailyReward.currencyAmount);
	}

    public void Init(string canType, int amount)
    {
        base.Init();
        
        // For example, "XP" from the panel's XP path gives "Shared/CanXP".
        string canAssetPath = string.Format("Shared/Can{0}", canType);

        canView = GameObjectUtils.InstantiatePrefab<CanView>(canAssetPath, canAssetPath, canContainer, false);
        // The can is moved to the DailyReward3D layer, the same layer the explosion gets in
        // OpenCan.
        canView.gameObject.SetLayerRecursively(LayerMask.NameToLayer("DailyReward3D"));
        canView.Init(false);
        canView.Appear();

        backGlow = GameObjectUtils.InstantiatePrefab("Shared/DailyRewardBackGlow", "BackGlow", canContainer);

        canRewardAmountText.text = amount.ToKiloFormat();
        // The amount stays hidden until OpenCan shows it through AnimateText after the can is
        // destroyed.
        canRewardAmountText.gameObject.SetActive(false);

        EventManager.AddListener("MachineViewEvent.CAN_DROP_TAP", OnCanTap);
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
		if (openCanCoroutine != null)
		{ 
			// The coroutine runs on CoroutineManager rather than on this popup, so destroying the
			// popup would not end it; it is stopped here so it cannot touch destroyed objects.
			CoroutineManager.Instance.StopCoroutine(openCanCoroutine);
		}
		if (backGlow != null)
		{
			Destroy (backGlow);
		}
        EventManager.RemoveListener("MachineViewEvent.CAN_DROP_TAP", OnCanTap);
    }
    
    private void OnCanTap(object source, Dictionary<string, object> data)
    {
        openCanCoroutine = CoroutineManager.Instance.ExternalStartCoroutine(OpenCan(canView));
    }

	private IEnumerator OpenCan(CanView canView)
	{
		// Timeline: 0.5 s before the explosion, 0.1 s more before the can is removed, then 2 s
		// with the amount showing before completion.
		yield return new WaitForSeconds(0.5f);

        Vector3 dropPosition = canView.transform.position;
        
        PooledParticleSystem explosion = ParticleSystemPool.Instance.GetParticleSystem("Shared/DailyRewardCanExplosion", canContainer, ParticlePoolGroupType.DailyReward);
		explosion.gameObject.SetLayerRecursively(LayerMask.NameToLayer("DailyReward3D"));
        explosion.transform.position = dropPosition;

        AudioManager.Instance.PlayEffect("sfx_reveal", false);

        yield return new WaitForSeconds(0.1f);

        Destroy (canView.gameObject);
        AnimateText (canRewardAmountText);

        yield return new WaitForSeconds(2);

        // PopUpComplete raises OnRewardCollect and destroys this popup. Unity defers Destroy, so
        // the next line still runs.
        base.PopUpComplete();

        openCanCoroutine = null;
	}

    
}
