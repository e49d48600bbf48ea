/*
 * Shows a 3D coffin for an outlaw daily reward and opens it when the coffin is tapped. Init spawns
 * the coffin for the reward's first outlaw, with its own reveal audio group and a back glow, and
 * listens for COFFIN_DROP_TAP. OpenCoffin then explodes the coffin and builds a UserOutlaw at its
 * base level. After one second it opens the outlaw info panel and calls PopUpComplete. OnDestroy
 * stops the coroutine, disposes the audio group and removes the listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardCoffinPopUp : DailyRewardPopUpBase
{
    [SerializeField] Transform coffinContainer;

    private VictoryCoffinView coffinView;
	private Coroutine openCoffinCoroutine;
    /// <summary>
    /// Created in Init and handed to the coffin view; this popup owns it and disposes it in
    /// OnDestroy.
    /// </summary>
    AudioSourceGroup coffinRevealGroup;

    private GameObject backGlow;

	public override void Init (SMDailyReward smDailyReward)
	{
        base.Init();

        coffinRevealGroup = new AudioSourceGroup("sfx_coffin_reveal", 1);
        coffinView = GameObjectUtils.InstantiatePrefab<VictoryCoffinView>("Area/AreaVictoryCoffin", "AreaVictoryCoffin", coffinContainer);
        // Only the first outlaw is used. The panel picks this popup only when _outlaws is
        // non-empty, so index 0 exists.
        coffinView.Init(smDailyReward._outlaws[0], true, coffinRevealGroup);
        coffinView.gameObject.SetLayerRecursively(LayerMask.NameToLayer("DailyReward3D"));
        coffinView.transform.localPosition = Vector3.zero;
        coffinView.Appear();

        backGlow = GameObjectUtils.InstantiatePrefab("Shared/DailyRewardBackGlow", "BackGlow", coffinContainer);

        EventManager.AddListener("MachineViewEvent.COFFIN_DROP_TAP", OnCoffinTap);
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
		if (openCoffinCoroutine != null)
		{ 
			// The coroutine lives on CoroutineManager, so it must be stopped here; otherwise it
			// could keep running against this destroyed popup.
			CoroutineManager.Instance.StopCoroutine(openCoffinCoroutine);
		}
		if (backGlow != null)
		{
			Destroy (backGlow);
		}
        if (coffinRevealGroup != null)
        {
            coffinRevealGroup.Dispose();
        }

        EventManager.RemoveListener("MachineViewEvent.COFFIN_DROP_TAP", OnCoffinTap);
    }

    private void OnCoffinTap(object source, Dictionary<string, object> data)
    {
        openCoffinCoroutine = CoroutineManager.Instance.ExternalStartCoroutine(OpenCoffin(coffinView));
    }

	private IEnumerator OpenCoffin(VictoryCoffinView victoryCoffinView)
	{
	    // Waits one frame before reading the coffin's position and spawning the explosion.
	    yield return null;

	    Vector3 dropPosition = victoryCoffinView.transform.position;

	    PooledParticleSystem explosion = ParticleSystemPool.Instance.GetParticleSystem("Shared/DailyRewardCoffinExplosion", coffinContainer, ParticlePoolGroupType.DailyReward);
        explosion.gameObject.SetLayerRecursively(LayerMask.NameToLayer("DailyReward3D"));
        explosion.transform.position = dropPosition;

        var smOutlaw = victoryCoffinView.Outlaw;
        // The XP is the amount required for the outlaw's levelBase at its maxXPTier, so the shown
        // outlaw matches its base level.
        var xp = StaticModelUtils.GetRequiredXPForOutlawLevel(smOutlaw.levelBase, smOutlaw.maxXPTier);
        UserOutlaw userOutlaw = new UserOutlaw(string.Empty, smOutlaw, xp, smOutlaw.levelBase, 0);

	    ViewUtils.ShowFlashPanel();
		AudioManager.Instance.PlayEffect("sfx_reveal", false);

        // The coffin is destroyed right away, while the 1 s wait below keeps the flash and
        // explosion on screen before the info panel opens.
        Destroy (victoryCoffinView.gameObject);

	    yield return new WaitForSeconds(1);

        App.Instance.ShowOutlawInfoPanel(userOutlaw, true);

        // PopUpComplete raises OnRewardCollect and destroys this popup. The destroy is deferred,
        // so the null assignment below still runs.
        base.PopUpComplete();

        openCoffinCoroutine = null;
	}
}
