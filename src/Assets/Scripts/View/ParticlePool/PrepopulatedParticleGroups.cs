/*
 * Concrete prewarm lists for the battle, victory panel, machine and daily reward pool groups. A
 * path repeated n times gives n free instances, so that many can be loaned at once without
 * instantiating during play.
 */
using UnityEngine;

public class BattleParticleGroup : PrepopulatedParticleGroup
{
    /// <summary>
    /// Per element, 5 copies of 4 suffixed effects give 20 paths; with 3 elements that is 60, plus
    /// 8 single effects and 3 no-oil deaths, 71 in all.
    /// </summary>
    public BattleParticleGroup(SMElement[] elements) : base(ParticlePoolGroupType.Battle)
    {
        foreach (SMElement element in elements)
        {
            // Each element's suffix picks that element's variant of the shared effect prefabs.
            string prefabSuffixForElement = GameObjectUtils.GetPrefabSuffixForElement(element);

            for (int i = 0; i < 5; i++)
            {
                particleNames.Add(string.Format("Battle/BattleGridItemEffect{0}", prefabSuffixForElement));
                particleNames.Add(string.Format("Battle/BattleEnergyGather{0}", prefabSuffixForElement));
                particleNames.Add(string.Format("Battle/BattleAttack{0}", prefabSuffixForElement));
                particleNames.Add(string.Format("Battle/BattleMultipleAttack{0}", prefabSuffixForElement));
            }
        }

        particleNames.Add("Battle/BattleGridItemEffectHeal");
        particleNames.Add("Battle/BattleGridBombExplodeEffect");
        particleNames.Add("Battle/BattleGridItemEffectBombActivated");
        particleNames.Add("Battle/BattleGridItemEffectBombIdle");
        particleNames.Add("Battle/BattleDeadOutlawExplosionEffect");
        particleNames.Add("Battle/BattleOutlawInfamyDeath");
        particleNames.Add("Battle/BattleOutlawCobaltDeath");
        particleNames.Add("Battle/BattleOutlawOilDeath");

        for (int i = 0; i < 3; i++)
				{
          particleNames.Add("Battle/BattleOutlawNoOilDeath");
        }
    }
}

public class VictoryPanelParticleGroup : PrepopulatedParticleGroup
{
    /// <summary>
    /// One pack effect and three each of the explosion and back glow: 7 instances.
    /// </summary>
    public VictoryPanelParticleGroup() : base(ParticlePoolGroupType.VictoryPanel)
    {
        this.particleNames.Add("Area/VictoryPackEffect");
        this.particleNames.Add("Shared/CanExplosion");
        this.particleNames.Add("Shared/CanExplosion");
        this.particleNames.Add("Shared/CanExplosion");
        this.particleNames.Add("Shared/CanBackGlow");
        this.particleNames.Add("Shared/CanBackGlow");
        this.particleNames.Add("Shared/CanBackGlow");
    }
}

public class MachineParticleGroup : PrepopulatedParticleGroup
{    
    /// <summary>
    /// Three coffin back glows and three explosions: 6 instances.
    /// </summary>
    public MachineParticleGroup() : base(ParticlePoolGroupType.Machine)
    {
        this.particleNames.Add("Machine/MachineCoffinBackglow");
        this.particleNames.Add("Machine/MachineCoffinBackglow");
        this.particleNames.Add("Machine/MachineCoffinBackglow");
        this.particleNames.Add("Shared/CanExplosion");
        this.particleNames.Add("Shared/CanExplosion");
        this.particleNames.Add("Shared/CanExplosion");
    }
}

public class DailyRewardParticleGroup : PrepopulatedParticleGroup
{
    public DailyRewardParticleGroup () : base (ParticlePoolGroupType.DailyReward)
    {
        this.particleNames.Add("Shared/CanExplosion");
    }
}
