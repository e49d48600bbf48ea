/*
 * Single pool, kept across scene loads, that caches particle instances by group type and then by
 * prefab path. GetParticleSystem reuses a free instance for that group and path, or else
 * instantiates one, which enters the pool already marked in use. Instances return themselves
 * through PooledParticleSystem.Release, which calls Release here to park them under the pool
 * inactive. They are never popped, so each stack holds both loaned and free instances. ClearGroup
 * destroys a whole group, and ReleaseAllLoaned returns every instance still in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParticleSystemPool : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later pool destroys its own GameObject.
    /// </summary>
    public static ParticleSystemPool Instance { get; private set; }

    private readonly Dictionary<ParticlePoolGroupType, Dictionary<string, ParticlePoolStack>> particlePoolGroups = new Dictionary<ParticlePoolGroupType, Dictionary<string, ParticlePoolStack>>();

    private void Awake()
    {
        if (Instance != null)
        {
            LogUtils.LogWarning("Attempting to create another ParticleSystemPool instance, but one already exists", LogUtils.Categories.GENERAL);

            Destroy(this.gameObject);
            return;
        }

        Instance = this;

        // Keeps the pool, and the free instances parented under it, alive across scene changes.
        DontDestroyOnLoad(this.transform.gameObject);
    }

    public PooledParticleSystem GetParticleSystem(string path, Transform parent, ParticlePoolGroupType particlePoolGroupType)
    {
        PooledParticleSystem result;

        if (particlePoolGroups.ContainsKey(particlePoolGroupType))
        {
            var pool = particlePoolGroups[particlePoolGroupType];

            if (pool.ContainsKey(path))
            {
                var stack = pool[path];

                // Stacks are never popped, so this scans the whole stack for a free instance;
                // enumeration runs newest first, so First picks the most recently added free one.
                if (stack.Count(s => !s.InUse) > 0)
                {
                    result = stack.First(s => !s.InUse);
                    result.Reset(parent);
                    return result;
                }
            }
        }

        // Reached when the group or path is unknown or every instance is in use; the new instance
        // is filed in the pool as in use.
        result = InstantiatePooledParticleSystem(path, particlePoolGroupType, parent);

        return result;
    }

    /// <summary>
    /// Called back by PooledParticleSystem.Release after it has stopped, cleared and marked itself
    /// free; it only parks the object.
    /// </summary>
    public void Release(PooledParticleSystem particleSystem)
    {
        DeactiveParticleSystem(particleSystem);
    }

    public void ClearGroup(ParticlePoolGroupType particlePoolGroupType)
    {
        if (particlePoolGroups.ContainsKey(particlePoolGroupType))
        {
            var poolGroup = particlePoolGroups[particlePoolGroupType];
            foreach (var poolStack in poolGroup.Values)
            {
                foreach (var particle in poolStack)
                {
                    // Equals(null) catches instances Unity has already destroyed, which would fail
                    // in the Destroy call; those are skipped.
                    if (particle == null
                        || particle.Equals(null)
                        || particle.gameObject == null
                        || particle.gameObject.Equals(null)
                        ) 
                    {
                        continue;
                    }

                    Destroy(particle.gameObject);
                }
                poolStack.Clear();
            }

            // Removing the group lets the next request rebuild it from scratch.
            particlePoolGroups.Remove(particlePoolGroupType);
        }
    }

    private PooledParticleSystem InstantiatePooledParticleSystem(string path, ParticlePoolGroupType particlePoolGroupType, Transform parent)
    {
        PooledParticleSystem result = GameObjectUtils.InstantiatePrefab<PooledParticleSystem>(path, path, parent);

        // Init marks the instance in use and sets the group and Path that AddToPool keys on, so it
        // must run first.
        result.Init(path, particlePoolGroupType);

        AddToPool(result);

        return result;
    }

    private void AddToPool(PooledParticleSystem pooledParticleSystem)
    {
        var particlePoolGroupType = pooledParticleSystem.ParticlePoolGroupType;

        if (!particlePoolGroups.ContainsKey(particlePoolGroupType))
        {
            AddPoolGroup(particlePoolGroupType);
        }

        var poolDict = particlePoolGroups[particlePoolGroupType];
        var path = pooledParticleSystem.Path;

        if (!poolDict.ContainsKey(path))
        {
            AddStackToPoolGroup(poolDict, path, particlePoolGroupType);
        }

        var stack = poolDict[path];
        stack.Push(pooledParticleSystem);
    }

    private static void AddStackToPoolGroup(Dictionary<string, ParticlePoolStack> poolDict, string path, ParticlePoolGroupType particlePoolGroup)
    {
        poolDict.Add(path, new ParticlePoolStack(particlePoolGroup));
    }

    private void AddPoolGroup(ParticlePoolGroupType particlePoolGroupType)
    {
        particlePoolGroups.Add(particlePoolGroupType, new Dictionary<string, ParticlePoolStack>());
    }

    private void DeactiveParticleSystem(PooledParticleSystem pooledParticleSystem)
    {
        // Reparents under the pool so the object survives scene loads, restoring the local
        // position and scale captured at Init.
        pooledParticleSystem.SetParentAndResetLocalTransform(this.transform);
				pooledParticleSystem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Warms the pool: each listed path is instantiated under the pool and released at once, so a
    /// path listed n times yields n free instances.
    /// </summary>
    public void AddPrepopulatedParticles(PrepopulatedParticleGroup group)
    {
        foreach (var particleName in group.particleNames)
        {
            var pooledParticleSystem = InstantiatePooledParticleSystem(particleName, group.particlePoolGroupType, this.transform);
            pooledParticleSystem.Release();
        }
    }

    /// <summary>
    /// Releasing calls back only to reparent and deactivate, and stacks aren't changed, so
    /// enumerating them while releasing is fine.
    /// </summary>
    public void ReleaseAllLoaned()
    {
        foreach (var pool in particlePoolGroups.Values)
        {
            foreach (var stack in pool.Values)
            {
                foreach (var particle in stack)
                {
                    if (particle.InUse)
                    {
                        particle.Release();
                    }
                }
            }
        }
    }
}
