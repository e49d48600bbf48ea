/*
 * Animates the map's cloud layer. Every frame each cloud bank's texture offset scrolls by that
 * bank's own velocity, and the whole object can either jump to a region or glide toward one with
 * SmoothDamp. Awake must run before Update, since it sizes the per-bank velocity and offset arrays
 * to match cloudBanks and sets each bank's tint.
 */
using UnityEngine;

public class MapCloudView : MonoBehaviour 
{
    // Serialized
    [SerializeField]
    private MeshRenderer cloudShadow;
    [SerializeField]
    private ParticleSystem cloudFront;
    [SerializeField]
    private float cloudSpeed = 0.0002f;

    // For clouds scrolling across screen
    // -- ie. likelihood of cloud totally exiting screen bounds
    [SerializeField]
    private Vector2 cloudBankScrollVelocity;

    // For clouds "rolling" in
    // -- ie. likelihood of cloud partially entering screen bounds
    [SerializeField]
    private Vector2 cloudRollBackVelocity;
    [SerializeField]
    private MeshRenderer[] cloudBanks;

    // Private
    private Vector3 scrollVelocity = Vector3.zero;
    
    private bool autoAnimate;
    private float autoAnimateDuration;
    private Vector3 autoAnimateTargetPosition;

    // For different scroll rates
    private Vector2[] rendererVelocities;
    private Vector2[] rendererOffsets;

    void Awake()
    {
        rendererVelocities = new Vector2[cloudBanks.Length];
        rendererOffsets = new Vector2[cloudBanks.Length];

        for (int i=0; i<cloudBanks.Length; i++)
        {
            rendererOffsets[i] = Vector2.zero;
            // Each later bank scrolls faster in x by cloudSpeed. With the default 0.0002, bank 2
            // gets cloudBankScrollVelocity plus (0.0004, 0).
            rendererVelocities[i] = cloudBankScrollVelocity + new Vector2(i*cloudSpeed, 0);

            Material cloudMaterial = cloudBanks[i].material;

            // Later banks are darker. With four banks the tints are 1, 0.75, 0.5 and 0.5, because
            // the clamp raises 0.25 to 0.5.
            float tintValue = Mathf.Clamp(1 - i / (float) cloudBanks.Length, 0.5f, 1f);
            cloudMaterial.SetColor("_ColorTint", new Color(tintValue, tintValue, tintValue, 1f));
        }
    }

    void Update()
    {
        for (int i=0; i<cloudBanks.Length; i++)
        {
            Vector2 velocity = rendererVelocities[i];
            Vector2 offset = rendererOffsets[i];

            offset.x += velocity.x * Time.deltaTime;
            offset.y += velocity.y * Time.deltaTime;

            // The remainder keeps offsets below 1 in size so they do not grow without bound. A
            // negative velocity gives offsets between -1 and 0, since the C# remainder keeps the
            // sign.
            offset.x %= 1f;
            offset.y %= 1f;

            rendererOffsets[i] = offset;

            Material material = cloudBanks[i].material;
            material.mainTextureOffset = offset;
        }

        if (autoAnimate)
        {
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, autoAnimateTargetPosition, 
                                        ref scrollVelocity, autoAnimateDuration);    
                                    
            // Auto animation stops once within 0.1 units of the target (squared distance 0.01), so
            // SmoothDamp's slow tail does not keep it running.
            if ((autoAnimateTargetPosition - transform.localPosition).sqrMagnitude < 0.01f )
            {
                autoAnimate = false;
            }        
        }
    }

    public void MoveToRegion( MapMissionRegion region )
    {
        transform.position = region.transform.position;
    }

    public void ScrollToRegion( MapMissionRegion region, float duration )
    {
        autoAnimate = true;
        autoAnimateDuration = duration;
        // The target is the region's local position, and Update compares it against this object's
        // local position.
        autoAnimateTargetPosition = region.transform.localPosition;
    }
}
