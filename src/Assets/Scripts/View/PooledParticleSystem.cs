/*
 * Wraps one pooled prefab instance and its child particle systems. Init records the path, group
 * and original local transform and marks the instance in use. Update checks about every 0.4 s and,
 * once every child system is dead, calls Release, which stops and clears them, marks the instance
 * free and hands it to the pool. Reset brings a free instance back into play. The released flag
 * makes Release run once per use, and destroyed makes Reset, Release and Update do nothing after
 * Unity destroys the object.
 */
using UnityEngine;

public class PooledParticleSystem : MonoBehaviour
{
    public string Path { get; private set; }
    public ParticlePoolGroupType ParticlePoolGroupType { get; private set; }
    public bool InUse { get; private set; }

    private ParticleSystem[] particleSystems;
    private bool released;
    private bool destroyed;
    private float counter;
    private Vector3 originalLocalPosition;
    private Vector3 originalLocalScale;

    public void Init(string path, ParticlePoolGroupType particlePoolGroupType)
    {
        Path = path;
        ParticlePoolGroupType = particlePoolGroupType;
        // Child systems are collected once, here; every later Play, Stop and Clear uses this
        // array.
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        released = false;
        // Captured so each reuse under a new parent restores the prefab's local position and
        // scale.
        originalLocalPosition = transform.localPosition;
        originalLocalScale = transform.localScale;
        counter = 0;

        // Re-enables Update, which turns itself off after a release.
        this.enabled = true;

        InUse = true;
    }

    public void Reset(Transform parent)
    {
        if (destroyed)
        {
            return;
        }

        released = false;

        gameObject.SetActive(true);

        SetParentAndResetLocalTransform(parent);

        for (int i = 0; i < particleSystems.Length; i++)
        {
            ParticleSystem particleSystem = particleSystems[i];
            // Play(true) also restarts child systems.
            particleSystem.Play(true);
        }

        // Puts the first liveness check about 0.4 s after the restart.
        counter = 0;

        this.enabled = true;

        InUse = true;
    }

    public void SetParentAndResetLocalTransform(Transform parent)
    {
        transform.SetParent(parent);
        transform.localPosition = originalLocalPosition;
        transform.localScale = originalLocalScale;
    }

	  public void Release()
		{
	      // A second Release in the same use, or one after destruction, does nothing.
	      if (released || destroyed)
	      {
	          return;
	      }

	      released = true;

	      // Stop only ends emission; Clear then removes live particles so none remain when the
	      // object is reused.
	      Stop();

	      for (int i = 0; i < particleSystems.Length; i++)
	      {
	          ParticleSystem particleSystem = particleSystems[i];
	          particleSystem.Clear(true);
	      }
	
	      InUse = false;

	      // The pool reparents it under itself and deactivates it.
	      ParticleSystemPool.Instance.Release(this);
    }

    private void OnDestroy()
    {
        // Marks the instance free and destroyed, so later calls through held references are
        // ignored.
        InUse = false;
        destroyed = true;
    }

    private void Update()
    {
        if(destroyed)
        {
            return;
        }

        counter += Time.deltaTime;

        // Polling every 0.4 s instead of each frame keeps the IsAlive checks cheap.
        if (counter > 0.4f)
        {
            counter = 0;

            bool allDead = true;

            foreach (ParticleSystem ps in particleSystems)
            {
                if (ps.IsAlive(true) == true)
                {
                    allDead = false;
                    break;
                }
            }

            if (allDead)
            {
                Release ();
                // Stops the polling until Reset or Init turns it back on.
                enabled = false;
            }

        }
    }

    public void Stop()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            ParticleSystem particleSystem = particleSystems[i];
            // Stop(true) covers children; particles already emitted play out unless cleared.
            particleSystem.Stop(true);
        }
    }
}
