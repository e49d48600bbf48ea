/*
 * A reward coffin shown after a victory. Init records the outlaw, either directly or through a
 * drop pool entry, loads the coffin meshes and picks a texture by rarity. Appear scales the coffin
 * in from zero and then raises AppearAnimationComplete. The coffin spins until it is clicked or
 * Reveal is called. Reveal turns it around, plays the reveal sound, swings the cover open in a
 * coroutine, and finally dispatches COFFIN_DROP_TAP with this view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pellabex.UI;
using UnityEngine;

public class VictoryCoffinView : VictoryRewardView
{
    private const float OPEN_ANIMATION_DURATION = 0.5f;

    public event Action<VictoryCoffinView> AppearAnimationComplete;

    public GameObject body;
    public GameObject cover;

    public bool SkipShowOutlawInfoPanel { get; set; }
    public bool ShowInfoPanel { get; set; }

    public SMDropPoolOutlaw DropPoolOutlaw { get; set; }
    private SMOutlaw _smOutlaw;
    /// <summary>
    /// The directly set outlaw takes priority; otherwise the drop pool entry's _dropOutlaw is used,
    /// so one of the Init overloads must have run first.
    /// </summary>
    public SMOutlaw Outlaw { get { return _smOutlaw ?? DropPoolOutlaw._dropOutlaw; } }

    private bool isRevealAnimationPlaying = false;
    private bool hidden = false;
    private Quaternion startAngle;
    private Quaternion endAngle;
    private float openDoorElapsedTime;
    private AudioSourceGroup coffinRevealAudioGroup;


    protected virtual void OnDestroy()
    {
        // Kills tweens aimed at the transform or at this component, so none of them runs on a
        // destroyed object.
        Go.killAllTweensWithTarget(transform);
        Go.killAllTweensWithTarget(this);
    }

    private void Update()
    {
        if (!isRevealAnimationPlaying)
        {
            // The coffin turns one degree per frame about the world up axis, so its speed follows
            // the frame rate: about 60 degrees per second at 60 fps.
            transform.Rotate(Vector3.up, 1f, Space.World);
        }
    }

    private void OnMouseDown()
    {
        // Unity only calls OnMouseDown on objects with a collider. Once the reveal has started,
        // further clicks are ignored.
        if (!isRevealAnimationPlaying)
        {
            Reveal();
        }
    }

    public void Init(SMOutlaw smOutlaw, bool showInfoPanel, AudioSourceGroup coffinRevealGroup)
    {
        _smOutlaw = smOutlaw;
        Init(showInfoPanel, coffinRevealGroup, smOutlaw.rarity);
    }

    public void Init(SMDropPoolOutlaw dropPoolOutlaw, bool showInfoPanel, AudioSourceGroup coffinRevealGroup)
    {
        DropPoolOutlaw = dropPoolOutlaw;
        Init(showInfoPanel, coffinRevealGroup, DropPoolOutlaw._outlaw.rarity);
    }

    private void Init(bool showInfoPanel, AudioSourceGroup coffinRevealGroup, int rarity)
    {
        ShowInfoPanel = showInfoPanel;
        this.coffinRevealAudioGroup = coffinRevealGroup;

        GameObject obj = TokenAssetManager.LoadAsset<GameObject>("drop_coffin");
        // The meshes are shared with the children of the loaded prefab. Renderer.material gives
        // each coffin its own material instance, so setting a texture does not affect other
        // coffins.
        body.GetComponent<MeshFilter>().sharedMesh = obj.transform.FindChild("CoffinBottom").GetComponent<MeshFilter>().sharedMesh;
        cover.GetComponent<MeshFilter>().sharedMesh = obj.transform.FindChild("CoffinCover").GetComponent<MeshFilter>().sharedMesh;

        // Rarity is capped at 7: rarity 9 loads "drop_coffin_txt_7", while rarity 3 loads
        // "drop_coffin_txt_3".
        var texture = TokenAssetManager.LoadAsset<Texture2D>(string.Format("drop_coffin_txt_{0}", Mathf.Min(rarity, 7)));
        body.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);
        cover.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);
    }

    public void Appear()
    {
        this.gameObject.SetActive(true);

        var scaleTween = transform.scaleFrom(0.4f, Vector3.zero, false);
        scaleTween.easeType = GoEaseType.QuadOut;
        scaleTween.setOnCompleteHandler(t =>
            {
                if (AppearAnimationComplete != null)
                {
                    AppearAnimationComplete(this);
                }
            });
    }

    public override void Reveal()
    {
        isRevealAnimationPlaying = true;
        
        // Only the y angle is replaced, so the coffin turns to face -180 degrees over 0.1 s while
        // keeping its x and z tilt.
        Vector3 eulerAngle = transform.eulerAngles;
        eulerAngle.y = -180f;
        
        var tween = transform.rotationTo(0.1f, eulerAngle, false);
        tween.setOnCompleteHandler(OnRotateTweenComplete);
    }

    private void OnRotateTweenComplete(AbstractGoTween tween)
    {
        tween.destroy();
        coffinRevealAudioGroup.Play();

        // The start angle is the cover's current rotation, and the end angle adds 90 degrees about
        // the cover's own up axis.
        startAngle = Quaternion.AngleAxis(0, cover.transform.up) * cover.transform.rotation;
        endAngle = Quaternion.AngleAxis(90, cover.transform.up) * cover.transform.rotation;
        // The coroutine runs on the shared CoroutineManager, so deactivating this object does not
        // stop it.
        CoroutineManager.Instance.StartCoroutine(OpenDoor());
    }

    private IEnumerator OpenDoor()
    {
        // Progress follows an elastic ease-out over 0.5 s. The cover keeps the rotation from the
        // last frame before elapsed time reaches the duration, and then the dispatch runs.
        while (openDoorElapsedTime < OPEN_ANIMATION_DURATION)
        {
            float progress = GoEaseElastic.EaseOut(openDoorElapsedTime, 0, 1, OPEN_ANIMATION_DURATION);
            cover.transform.rotation = Quaternion.Slerp(startAngle, endAngle, progress);

            openDoorElapsedTime += Time.deltaTime;

            yield return null;
        }

        OnOpenCoverComplete();
    }
    
    public void OnOpenCoverComplete()
    {
        EventManager.DispatchEvent(this, "MachineViewEvent.COFFIN_DROP_TAP");
    }
}
