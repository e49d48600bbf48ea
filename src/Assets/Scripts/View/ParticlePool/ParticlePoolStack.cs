/*
 * Stack of pooled particle instances that share one prefab path, tagged with the pool group it
 * belongs to.
 */
using System.Collections.Generic;

public class ParticlePoolStack : Stack<PooledParticleSystem>
{
    public ParticlePoolGroupType ParticlePoolGroupType { get; private set; }

    public ParticlePoolStack(ParticlePoolGroupType particlePoolGroupType)
    {
        this.ParticlePoolGroupType = particlePoolGroupType;
    }
}
