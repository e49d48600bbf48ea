/*
 * Drives one mission marker on the area map. Init picks the locked or unlocked look from
 * MissionData, which controls the boss image, the current-mission particles, and either the boss
 * outlaw card or a question-mark placeholder. While the map is scrolling, the card is built at
 * once only if its sprites are cached. Otherwise the flag joins a static list shared by every
 * flag, and Update lets only the flag at the list's end build its card, once it has waited
 * checkTime while scrolling is stopped. A tap is recognised only if the flag barely moved between
 * pointer down and up. ChangeLayer moves the flag to another draw layer and tweens its scale down
 * to zero or back up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Pellabex.UI;

public class MissionFlag : MonoBehaviour
{
    public MissionData MissionData { get; private set; }
    public CanvasGroup CanvasGroup { get; private set; }

    public OutlawCardView OutlawCard
    {
        get
        {
            return this.outlawCardView;
        }
    }
    
    [SerializeField]
    private OutlawCardView outlawCardView = null;
    [SerializeField]
    private ParticleSystem currentMissionParticleSystem = null;
    [SerializeField]
    private ParticleSystem bossCurrentMissionParticleSystem = null;
    [SerializeField]
    private ParticleSystem unlockParticleSystem = null;
    [SerializeField]
    private ParticleSystem highlightParticleSystem = null;
    [SerializeField]
    private ParticleSystem bossHighlightParticleSystem = null;
    [SerializeField]
    private Image placeholderOutlawImage = null;
    [SerializeField]
    private Image bossImage = null;
    [SerializeField]
    private Image questionMark = null;

    /// <summary>
    /// This is compared against a squared distance. With the default of 0 no tap ever passes,
    /// because a squared distance is never below zero.
    /// </summary>
    [SerializeField]
    private float movementLimit = 0f;
    private Vector3 downPosition;

    /// <summary>
    /// New deferrals are added at the front and Last is served first, so cards are built in the
    /// order their flags were deferred.
    /// </summary>
    private static LinkedList<MissionFlag> deferredCardStack = new LinkedList<MissionFlag>();

    /// <summary>
    /// Seconds the flag at the end of the list must wait. Time only accumulates while the flag is
    /// Last, so at 60 fps this is about three frames.
    /// </summary>
    private const float checkTime = 0.05f;
    private GoTween alphaTween;
    private bool hidden = false;
    private bool deferCardCreation = false;
    private float time = 0f;

    private void Awake()
    {
        // The scale is captured before any scale tween runs, so that ChangeLayer can grow the flag
        // back to this value.
        this.originalScale = this.transform.localScale;
        this.CanvasGroup = base.GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        // A flag with deferCardCreation set is in the list, so Last exists; every other deferred
        // flag waits without advancing its timer.
        if(this.deferCardCreation == true && MissionFlag.deferredCardStack.Last.Value == this)
        {
            this.time += Time.deltaTime;
            // If scrolling has not stopped, the accumulated time is kept, so the card is built on
            // the first frame scrolling stops.
            if(this.time >= MissionFlag.checkTime && AreaView.scrollingStopped == true)
            {
                this.MakeOutlawCard();
                this.deferCardCreation = false;
                MissionFlag.deferredCardStack.RemoveLast();
            }
        }
    }

    private void OnDestroy()
    {
        if(this.scaleTween != null)
        {
            this.scaleTween.destroy();
        }
        // Without this removal, the static list would keep a destroyed flag at its end and stall
        // every other deferred flag.
        MissionFlag.deferredCardStack.Remove(this);
    }

    public void Init(MissionData missionData)
    {
        this.MissionData = missionData;
        
        if(missionData.Unlocked == true)
        {
            this.SetAsUnlocked();
        }
        else
        {
            this.SetAsLocked();
        }
    }

    public void SetEventCamera(Camera mapCamera)
    {
        this.GetComponent<Canvas>().worldCamera = mapCamera;
    }

    public void Show()
    {
        // hidden starts false, so Show does nothing until Hide has run once. Any running fade is
        // destroyed so the two 0.1-second fades never fight.
        if(this.hidden == false)
        {
            return;
        }

        this.hidden = false;
        if(this.alphaTween != null)
        {
            this.alphaTween.destroy();
        }
        if (this.CanvasGroup.alpha < 1.0f)
        {
            this.alphaTween = CanvasGroup.alphaTo(0.1f, 1.0f, false);
        }
        this.outlawCardView.Enable();
    }
    public void Hide()
    {
        if(this.hidden == true)
        {
            return;
        }

        this.hidden = true;
        if(this.alphaTween != null)
        {
            this.alphaTween.destroy();
        }
        if (this.CanvasGroup.alpha > 0.0f)
        {
            this.alphaTween = CanvasGroup.alphaTo(0.1f, 0.0f, false);
        }
    }

    public void Reset()
    {
        // Clears the card sprites and any pending build, so the flag is left with no sprites and
        // no queued card.
        this.OutlawCard.outlaw.sprite = null;
        this.OutlawCard.foreground.sprite = null;
        this.OutlawCard.background.sprite = null;

        this.deferCardCreation = false;
        MissionFlag.deferredCardStack.Remove(this);

        this.currentMissionParticleSystem.gameObject.SetActive(false);
        this.bossCurrentMissionParticleSystem.gameObject.SetActive(false);
        if(!this.unlockParticleSystem.gameObject.Equals(null))
        {
            this.unlockParticleSystem.gameObject.SetActive(false);
        }
    }

    private void SetAsLocked()
    {
        this.HideHighlights();
        // Locked flags can still show the boss card when OutlawVisible is set, but they never show
        // the current-mission particles.
        if(this.MissionData.OutlawVisible)
        {
            this.ShowOutlawCard();
        }
        else
        {
            this.HideOutlawCard();
        }

        this.currentMissionParticleSystem.gameObject.SetActive(false);
        this.bossCurrentMissionParticleSystem.gameObject.SetActive(false);

        this.bossImage.gameObject.SetActive(this.MissionData.LastMissionInArea);
    }

    private void SetAsUnlocked()
    {
        this.HideHighlights();
        if (this.MissionData.OutlawVisible)
        {
            this.ShowOutlawCard();
        }
        else
        {
            this.HideOutlawCard();
        }

        this.bossImage.gameObject.SetActive(this.MissionData.LastMissionInArea);

        // An unlocked mission that is not yet beaten shows the current-mission particles, using
        // the boss variant for the last mission in an area. Once the mission is beaten, they are
        // switched off.
        if(this.MissionData.LastMissionInArea)
        {
            this.bossCurrentMissionParticleSystem.gameObject.SetActive(!this.MissionData.Beaten);
        }
        else
        {
            this.currentMissionParticleSystem.gameObject.SetActive(!this.MissionData.Beaten);
        }
    }

    private void HideHighlights()
    {
        this.bossHighlightParticleSystem.gameObject.SetActive(false);
        this.highlightParticleSystem.gameObject.SetActive(false);
    }

    private void HideOutlawCard()
    {
        this.outlawCardView.gameObject.SetActive(false);
        this.questionMark.gameObject.SetActive(true);
        this.placeholderOutlawImage.gameObject.SetActive(true);
    }

    private void ShowOutlawCard()
    {
        // The card is built now if scrolling has stopped or the boss's sprites are already cached;
        // otherwise the placeholder shows and the flag is queued.
        if(AreaView.scrollingStopped == true || OutlawCardSpriteCache.Contains(this.MissionData.BossOutlaw.Id) == true)
        {
            this.MakeOutlawCard();
        }
        else
        {
            this.HideOutlawCard();
            this.deferCardCreation = true;
            // The flag is removed before being re-added, so it is never in the list twice, and its
            // wait time restarts at zero.
            MissionFlag.deferredCardStack.Remove(this);
            MissionFlag.deferredCardStack.AddFirst(this);
            this.time = 0f;
        }
    }

    private void MakeOutlawCard()
    {
        OutlawCardSpriteCache.Apply(this.MissionData.BossOutlaw, this.outlawCardView);

        this.outlawCardView.gameObject.SetActive(true);
        this.outlawCardView.Disable();
        this.questionMark.gameObject.SetActive(false);
        this.placeholderOutlawImage.gameObject.SetActive(false);
    }

    public void Highlight()
    {
        // The highlight only appears when neither current-mission effect is active, so the two
        // particle effects never overlap. The next SetAsLocked or SetAsUnlocked clears it.
        if (this.bossCurrentMissionParticleSystem.gameObject.activeSelf == false && this.currentMissionParticleSystem.gameObject.activeSelf == false)
        {
            if (this.MissionData.LastMissionInArea)
            {
                this.bossHighlightParticleSystem.gameObject.SetActive(true);
            }
            else
            {
                this.highlightParticleSystem.gameObject.SetActive(true);
            }
        }
    }

    public void Unlock()
    {
        this.unlockParticleSystem.gameObject.SetActive(true);
        this.SetAsUnlocked();
    }
    
    /// <summary>
    /// Forces the locked look whatever MissionData says, and drops any pending card build. Unlock
    /// or UnsetAsCurrent later rebuilds the unlocked state from the data.
    /// </summary>
    public void SetAsLockedForAnimation()
    {
        this.HideOutlawCard();
        this.deferCardCreation = false;
        MissionFlag.deferredCardStack.Remove(this);

        this.currentMissionParticleSystem.gameObject.SetActive(false);
        this.bossCurrentMissionParticleSystem.gameObject.SetActive(false);

        this.placeholderOutlawImage.gameObject.SetActive(true);
        this.bossImage.gameObject.SetActive(this.MissionData.LastMissionInArea);
    }

    public void SetAsCurrentForAnimation()
    {
        if (this.MissionData.LastMissionInArea)
        {
            this.bossCurrentMissionParticleSystem.gameObject.SetActive(true);
        }
        else
        {
            this.currentMissionParticleSystem.gameObject.SetActive(true);
        }
    }

    public void UnsetAsCurrent()
    {
        this.SetAsUnlocked();
    }

    public void OnFlagDown()
    {
        if(this.MissionData.Interactable == false)
        {
            return;
        }
        downPosition = transform.position;
    }

    public void OnFlagUp()
    {
        if (this.MissionData.Interactable == false)
        {
            return;
        }
        // Example: with a limit of 0.1, a flag that moved 0.3 units (a squared distance of 0.09)
        // counts as a tap, while one that moved 0.4 units (0.16) counts as a map drag.
        if (Mathf.Abs((downPosition - transform.position).sqrMagnitude) < movementLimit)
        {
            EventManager.DispatchEvent(this.MissionData, "AreaViewEvent.MISSION_TAP");

            AudioManager.Instance.PlayEffect("sfx_action");
        }
    }

    private Vector3 originalScale;
    private GoTween scaleTween = null;
    /// <summary>
    /// Any running scale tween is destroyed first so two tweens never fight. Hiding shrinks the
    /// flag to zero over 0.2 s, and showing grows it back to originalScale with an overshooting
    /// ease. The completion handler clears the field so OnDestroy only destroys a tween that is
    /// still running.
    /// </summary>
    public void ChangeLayer(int layerId, bool hide)
    {
        //Change draw layer
        GameObjectExtensions.SetLayerRecursively(this.gameObject, layerId);

        if(this.scaleTween != null)
        {
            scaleTween.destroy();
            this.scaleTween = null;
        }

        if(hide == true)
        {
            //Also scale down flag
            this.scaleTween = this.transform.scaleTo(0.2f, Vector3.zero, false);
            this.scaleTween.easeType = GoEaseType.QuadOut;
        }
        else
        {
            this.scaleTween = this.transform.scaleTo(0.2f, this.originalScale, false);
            this.scaleTween.easeType = GoEaseType.BackOut;
        }
        this.scaleTween.setOnCompleteHandler(this.OnScaleTweenComplete);
    }

    private void OnScaleTweenComplete(AbstractGoTween obj)
    {
        scaleTween = null;
    }
}
