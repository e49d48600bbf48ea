/*
 * Turns a can into a machine drop that comes from a pack and settles into one of ten fixed slots.
 * InitFromPack places it at the pack's position and fixed scale, turns off its Animator and tweens
 * it for one second to the slot picked by index. When that move finishes it takes a back-glow
 * particle system from the pool and raises the inherited final-position signal. The IMachineDrop
 * members pass straight through to the inherited Open, IsInFinalPosition and InFinalPosition.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MachineCanView :CanView, IMachineDrop 
{
	private const float POSITION_Z = -9;
	private const float SCALE = 0.002210067f;
	/// <summary>
	/// Indexes POSITION_X and POSITION_Y, so it must be 0 to 9 or the move tween in
	/// OnShowAnimationComplete throws.
	/// </summary>
	private int index;

    private bool destroyed;
    public bool Destroyed {
        get {
            return this.destroyed;
        }
    }

    protected override void OnDestroy()
    {
        // The flag is set before the base cleanup runs, so Destroyed reads true from then on.
        this.destroyed = true;
        base.OnDestroy();
    }

    public void InitFromPack (int index, Vector3 packPosition) 
	{
		Init (index);
		transform.position = packPosition;
        transform.localScale = new Vector3(SCALE, SCALE, SCALE);

		this.OnShowAnimationComplete ();
	}

	public void Init (int index)
	{
		this.index = index;
	}

	/// <summary>
	/// Left empty so the base Start does nothing here; setup comes from InitFromPack or Init.
	/// </summary>
	protected override void Start()
	{
	}

    protected override void AddBackGlow()
    {        
        backGlowParticleSystem = ParticleSystemPool.Instance.GetParticleSystem("Machine/MachineCoffinBackglow", transform.parent, ParticlePoolGroupType.Machine);
		// The glow sits 0.1 further along z than the can.
		backGlowParticleSystem.transform.position = transform.position + new Vector3(0f, 0f, 0.1f);		
        isAnimationComplete = true;

        Enable();
    }

	/// <summary>
	/// Two rows of five: indices 0 to 4 use y 0.13 and 5 to 9 use y 0.27, and x runs 0, -0.1, 0.1,
	/// -0.2, 0.2 in each row.
	/// </summary>
	private static readonly float[] POSITION_X = { 0, -0.1f, 0.1f, -0.2f, 0.2f, 0, -0.1f, 0.1f, -0.2f, 0.2f};
	private static readonly float[] POSITION_Y = { 0.13f, 0.13f, 0.13f, 0.13f, 0.13f, 0.27f, 0.27f, 0.27f, 0.27f, 0.27f};

	protected void OnShowAnimationComplete()
	{	
		GetComponent<Animator> ().enabled = false;
        isAppearAnimationComplete = true;

        // For example, index 6 moves to (-0.1, 0.27, -9). The false argument makes the target
        // absolute, not an offset.
        transform.localPositionTo(1, new Vector3(POSITION_X[index], POSITION_Y[index], POSITION_Z), false)
			.setOnCompleteHandler(OnMoveTweenComplete);
        transform.scaleTo(1, SCALE, false);

    }

    private void OnMoveTweenComplete(AbstractGoTween tween)
    {            
        AddBackGlow();

		// AddBackGlow has already set this, so it is set twice before OnInFinalPosition fires.
		isAnimationComplete = true;		
		OnInFinalPosition();
    }

    protected override void DetonateCan ()
	{
		ReleaseBackGlow();

		base.DetonateCan ();
	}

    public void Enable() { }
    public void Disable() { }

    void IMachineDrop.Open ()
    {
        this.Open();
    }
    GameObject IMachineDrop.gameObject {
        get {
            return this.gameObject;
        }
    }
    bool IMachineDrop.IsInFinalPosition
    {
        get
        {
            return this.IsInFinalPosition;
        }
    }
    event System.Action IMachineDrop.InFinalPosition {
        add {
            this.InFinalPosition += value;
        }
        remove {
            this.InFinalPosition -= value;
        }
    }
}
