/*
 * Base for a list of prefab paths to pre-instantiate into one pool group through
 * ParticleSystemPool.AddPrepopulatedParticles; subclasses fill particleNames in their
 * constructors.
 */
using System.Collections.Generic;

public abstract class PrepopulatedParticleGroup
{
    public ParticlePoolGroupType particlePoolGroupType;
    public List<string> particleNames;

    protected PrepopulatedParticleGroup(ParticlePoolGroupType particlePoolGroupType)
    {
        this.particlePoolGroupType = particlePoolGroupType;
        this.particleNames = new List<string>();
    }
}
