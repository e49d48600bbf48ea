/*
 * Plays battle sound effects through AudioManager. PlayMatch and PlayCombo share one pitchCounter,
 * so each call to either raises the pitch by its factor: with 0.1, three calls play at 1.0, 1.1
 * and 1.2. ResetPitchCounter restores the base pitch, and PlayBomb plays without a pitch change.
 */
using UnityEngine;

public class BattleAudioPlayer: MonoBehaviour
{
    public string sfxBossWave;
    public string sfxNewWave;
    public string sfxGridItemSwitch;
    public string sfxGridDragTimeOutLoop;
    public string sfxGridDragTimeOut;

    public string sfxSimpleAttack;
    public string[] sfxSimpleAttacks;
    public string sfxAttackFire;
    public string sfxAttackPlant;
    public string sfxAttackWater;

    public string[] sfxMultipleAttacks;
    public string[] sfxEnemyAttacks;
    public string[] sfxEnemyOutlawDead;

    public string sfxMatch;
    public float matchPitchFactor = 0.1f;

    public string sfxComboCollect;
    public float comboPitchFactor = 0.1f;

    public string sfxAbility;

    public string sfxBombExplodes;

    /// <summary>
    /// Has no upper bound, so the pitch keeps rising until ResetPitchCounter is called.
    /// </summary>
    private int pitchCounter;
    private float pitch;

    public void PlayMatch()
    {
        pitch = 1f + (pitchCounter++)*matchPitchFactor;
        AudioManager.Instance.Execute(new PlayPitchedSound(AudioChannel.Effects, sfxMatch, pitch));
    }

    public void PlayCombo()
    {
        pitch = 1f + (pitchCounter++)*comboPitchFactor;
        AudioManager.Instance.Execute(new PlayPitchedSound(AudioChannel.Effects, sfxComboCollect, pitch));
    }

    public void PlayBomb()
    {
        AudioManager.Instance.PlayEffect(sfxBombExplodes, false);
    }

    public void ResetPitchCounter()
    {
        pitchCounter = 0;
    }
}
