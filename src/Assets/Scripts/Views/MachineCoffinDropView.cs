/*
 * Shows one coffin reward on the machine scene, skinned for its rarity, and runs it through entry,
 * idle and reveal. It starts disabled. Entry moves it to one of ten slots and scales it down, then
 * adds a pooled back glow, raises InFinalPosition and accepts taps. Until a reveal starts it turns
 * a little every frame. A tap, or a direct Open call, rotates it to face front with sounds and a
 * tap event, then swings the cover open in a coroutine. OnDestroy kills tweens, stops that
 * coroutine and returns the glow to the pool.
 */
using UnityEngine;
using Opencoding.Console;

public class MachineCoffinDropView : MonoBehaviour, IMachineDrop
{
	const float POSITION_Z = -9f;
    const float SCALE = 0.0003f;
    const float OPEN_ANIMATION_DURATION = 0.5f;

	/// <summary>
	/// Slot x offsets indexed by Index: within each row of five, the centre comes first, then one
	/// step left and right (±0.1), then two (±0.2).
	/// </summary>
	static readonly float[] POSITION_X = new float[]
	{
		0f, -0.1f, 0.1f, -0.2f, 0.2f, 0f, -0.1f, 0.1f, -0.2f, 0.2f
	};

	/// <summary>
	/// Indices 0–4 are the lower row at 0.13, 5–9 the upper row at 0.27, so Index must be 0–9.
	/// </summary>
	static readonly float[] POSITION_Y = new float[]
	{
		0.13f, 0.13f, 0.13f, 0.13f, 0.13f, 0.27f, 0.27f, 0.27f, 0.27f, 0.27f
	};

    GameObject IMachineDrop.gameObject { get { return base.gameObject; } }

    public GameObject body;
    public GameObject cover;

	public int Index { get; private set; }
	public string OutlawId { get; private set; }

    public event System.Action InFinalPosition;
    public bool IsInFinalPosition { get { return isAnimationComplete; } }

    private bool isShowAnimationComplete = false;
    private bool isAnimationComplete = false;

    /// <summary>
    /// Starts true, so taps are ignored until OnMoveTweenComplete calls Enable.
    /// </summary>
    private bool disabled = true;

    private PooledParticleSystem backglowParticleSystem;

    private Quaternion startQ;
    private Quaternion endQ;
    private float openDoorElapsedTime;
    /// <summary>
    /// Kept so OnDestroy can stop the cover animation.
    /// </summary>
    private Coroutine doorOpen;
    private bool isRevealAnimationPlaying;
    private bool destroyed;

	void Update()
	{
		// Idle spin of 1 degree per frame around the local up axis; it stops while a reveal plays.
		if (isShowAnimationComplete && !isRevealAnimationPlaying)
		{
			transform.Rotate(transform.up, 1f);
		}
	}

    void OnDestroy()
    {
        destroyed = true;
        // Stops any pending move, scale or rotation tween on this transform.
        Go.killAllTweensWithTarget(transform);
        if (doorOpen != null)
        {
            CoroutineManager.Instance.ExternalStopCoroutine(doorOpen);
        }

        if (backglowParticleSystem != null)
        {
            backglowParticleSystem.Release();
        }
    }

	public bool Destroyed
	{
		get
		{
			return destroyed;
		}
	}

	void OnMouseDown()
    {
        if (!disabled)
        {
            // Taps are accepted only after the slot move has finished; Open can still be called
            // directly, bypassing this check.
            if (isAnimationComplete && isShowAnimationComplete)
            {
                Open();
                // Disabled right after opening, so one coffin reveals only once by tap.
                disabled = true;
            }
        }
    }

    public void Enable()
    {
        disabled = false;
    }

    public void Disable()
    {
        disabled = true;
    }

    public void InitFromMachine(int index, string outlawId, int rarity)
    {
        Init(index, outlawId, rarity);
    }

    public void InitFromPack(int index, string outlawId, int rarity, Vector3 packPosition)
    {
        Init(index, outlawId, rarity);
        transform.position = packPosition;
        // Coming from a pack, the coffin starts at the pack's position and starts its move to the
        // slot at once; InitFromMachine does not call this, leaving the coffin where it spawned.
        OnShowAnimationComplete();
    }

    private void Init(int index, string outlawId, int rarity)
    {
        Index = index;
        OutlawId = outlawId;
        // Caps rarity at 7, so rarity 9 loads "drop_coffin_txt_7"; only the upper bound is capped.
        rarity = Mathf.Min(rarity, 7);

        var coffinGO = TokenAssetManager.LoadAsset<GameObject>("drop_coffin", false);
        // Borrows the meshes from the loaded prefab's "CoffinBottom" and "CoffinCover" children
        // instead of instantiating it.
        body.GetComponent<MeshFilter>().sharedMesh = coffinGO.transform.FindChild("CoffinBottom").GetComponent<MeshFilter>().sharedMesh;
        cover.GetComponent<MeshFilter>().sharedMesh = coffinGO.transform.FindChild("CoffinCover").GetComponent<MeshFilter>().sharedMesh;

        var texture = TokenAssetManager.LoadAsset<Texture2D>(string.Format("drop_coffin_txt_{0}", rarity), false);
        // Body and cover share one rarity texture.
        body.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);
        cover.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);
    }

    public void Open()
    {
        // Halts the idle spin in Update before the turn to face front.
        isRevealAnimationPlaying = true;
        var rot = transform.eulerAngles;
		rot.y = -180;
		// Turns to y = -180 in 0.1 s; the sounds and tap event run when the tween starts, the
		// cover opening when it ends.
		var tween = transform.rotationTo(0.1f, rot, false);
		tween.setOnInitHandler(OnRotateTweenInit);
		tween.setOnCompleteHandler(OnRotateTweenComplete);
    }

    private void OnRotateTweenComplete(AbstractGoTween tween)
	{
        tween.destroy();
		// Runs through CoroutineManager, and the handle is stored so OnDestroy can stop it.
		doorOpen = CoroutineManager.Instance.StartCoroutine(OpenDoor());
    }

    // Each frame we move cover between start and end quaternion
    private System.Collections.IEnumerator OpenDoor()
    {
        // Calculate start and end Quaternions WORLD SPACE
        startQ = Quaternion.AngleAxis(0, cover.transform.up) * cover.transform.rotation;
        // End pose is the current cover rotation turned 90 degrees about its own up axis.
        endQ = Quaternion.AngleAxis(90, cover.transform.up) * cover.transform.rotation;

        // The loop ends once elapsed time reaches 0.5 s; it also clears isRevealAnimationPlaying,
        // which resumes the idle spin.
        while (openDoorElapsedTime < OPEN_ANIMATION_DURATION)
        {
            // Slerp the cover's rotation between the start and end
            var elapsedPercent = GoEaseElastic.EaseOut(openDoorElapsedTime, 0f, 1f, OPEN_ANIMATION_DURATION);
            // Unity's Slerp clamps t to 0–1, so elastic overshoot past 1 holds at the open pose.
            cover.transform.rotation = Quaternion.Slerp(startQ, endQ, elapsedPercent);
            openDoorElapsedTime += Time.deltaTime;
            yield return null;
        }

        isRevealAnimationPlaying = false;
    }

	private void OnRotateTweenInit(AbstractGoTween tween)
    {
        AudioManager.Instance.PlayEffect("sfx_coffin_reveal", false);
        // The second sound is delayed by the cover's 0.5 s open time.
        AudioManager.Instance.Execute(new PlayDelayed(AudioChannel.Effects, "sfx_reveal", OPEN_ANIMATION_DURATION));

        EventManager.DispatchEvent(this, "MachineViewEvent.COFFIN_DROP_TAP", null);
	}

	private void OnShowAnimationComplete()
    {
		var animator = GetComponent<Animator>();
		// Turns the Animator off so it cannot override the tweened position and scale.
		animator.enabled = false;

        // Moves to this Index's slot in 1 s; e.g. Index 6 goes to (-0.1, 0.27, -9).
        var tween = transform.localPositionTo(1f, new Vector3(POSITION_X[Index], POSITION_Y[Index], POSITION_Z), false);
		tween.setOnCompleteHandler(OnMoveTweenComplete);

        transform.scaleTo(1f, SCALE, false);
	}

	private void OnMoveTweenComplete(AbstractGoTween tween)
	{
		// The glow comes from a pool under the coffin's parent and goes 0.1 further along z;
		// OnDestroy releases it.
		backglowParticleSystem = ParticleSystemPool.Instance.GetParticleSystem("Machine/MachineCoffinBackglow", transform.parent, ParticlePoolGroupType.Machine);
        backglowParticleSystem.transform.position = transform.position + new Vector3(0f, 0f, 0.1f);

		isShowAnimationComplete = true;
        isAnimationComplete = true;

        // Raised before taps are enabled, so listeners see IsInFinalPosition as true.
        if (InFinalPosition != null) InFinalPosition();
        Enable();
	}
}
