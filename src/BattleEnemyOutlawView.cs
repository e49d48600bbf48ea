/*
 * Drives the on-screen view of one enemy outlaw in battle: its sprite, shadow, HP bar, turn
 * counter, attack and ability icons, selection marker, attack and damage motions, and death or
 * coffin effects. Init must run first because it sets the sprite size, registration offset and HP
 * bar width that SetUpAttackIcon, SetHPFill and the tween builders use. A damage tween carries a
 * DamageTweenData; its init handler shrinks the HP bar and spawns floating damage text, and its
 * complete handler restores the position and, when HP reaches zero, starts the death effects.
 * Update keeps isAnimating true while the death timer runs or the coffin animates, and snaps the
 * view to whole pixels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleEnemyOutlawView : MonoBehaviour {
	private const float HP_ANIMATION_DURATION = .5f;
	private const float FADE_ANIMATION_DURATION = .5f;
	private const float ATTACK_ANIMATION_DURATION = .125f;
	private const float ATTACK_ANIMATION_POSITION_OFFSET = 50f;
    private const float DAMAGE_ANIMATION_DURATION = .5f;
    private const float TARGET_ANIMATION_DURATION = 2f;
    private const float ATTACK_ICON_ANIMATION_DURATION = .4f;
    private const float HP_BAR_SIZE_FACTOR = .8f;

    public Image shadow;
	public Image outlaw;
    public SpriteRenderer outlawSpriteRenderer;
    public SpriteColorFX.SpriteColorDissolve spriteColorDissolve;
	public GameObject barHP;
	public RectTransform hPFill;
	public Image hPFillImage;
	public Image attackIcon;
	public Sprite deathAttackIconSprite;
    public Image abilityAttackUpIcon;
    public Image abilityAttackDownIcon;
    public Image abilityArmorUpIcon;
    public Image abilityArmorDownIcon;

    public Text textTurn;
	public Image target;
	public Image coffin;
	public AnimationSetting attackTweenInAnimationSetting;
	public AnimationSetting attackTweenOutAnimationSetting;
	public AnimationSetting attackTweenBuildUpAnimationSetting;
	public bool showOilAnimationOnDeath;
	public bool showCobaltAnimationOnDeath;
    public bool isAnimating;

    /// <summary>
    /// Lateral distance the attack lunge travels toward the target; only its direction comes from
    /// the target.
    /// </summary>
    public Vector3 attackTweenInPositionOffset = new Vector2(ATTACK_ANIMATION_POSITION_OFFSET, ATTACK_ANIMATION_POSITION_OFFSET);
    /// <summary>
    /// Distance of the small wind-up pull away from the target before the lunge.
    /// </summary>
    public Vector3 attackTweenBuildUpPositionOffset = new Vector2(10f, 10f);

    private string deadDissolveEffect;
    private float deadDissolveEffectDuration;
    private string deadExplosionEffect;

    private bool isWarOutlaw;
    /// <summary>
    /// Starts at infinity so the first SetHPFill call always animates; after that only lower fills
    /// animate.
    /// </summary>
    private float currentFill = float.PositiveInfinity;

    private RectTransform rectTransform;
	private LayoutElement layoutElement;
	private bool selected;
	private Vector3 position;
    /// <summary>
    /// Seconds left for death effects; Update counts it down and keeps isAnimating true while it is
    /// above zero.
    /// </summary>
    private float timeTillDeathAnimationsComplete;
	private BattleCoffinView coffinView;
    private int lastAttackTurn;
    private RectTransform attackIconRectTransform;
    private GoTween attackIconTween;
    private RectTransform targetIconRectTransform;
    private GoTween targetIconTween;
    private GoTweenFlow attackTextColorTweenFlow;
    private Color initialTextColor;
	private bool dead;
    private bool destroyed;
    /// <summary>
    /// Recorded by GetAttackBuildUpTween and used as the return point of the in and out attack
    /// tweens.
    /// </summary>
    private Vector3 positionBeforeAttack;
    /// <summary>
    /// Registration offset, in scaled pixels, applied to the sprite and to the icons placed above
    /// it.
    /// </summary>
    private Vector2 regPoint;
	private int finalHeight;
	private int finalWidth;
    private float initialHPFillWidth;

    private static readonly float ATTACK_TEXT_SCALE = 1.1f;
	private static readonly Color ATTACK_TEXT_WARNING_COLOR = new Color(1f, .6f, .6f);
    private static readonly Vector3 ATTACK_ICON_SCALE = new Vector3(.7f, .7f, 1f);
    private static readonly Vector3 ATTACK_ICON_ANIMATION_SCALE = new Vector3(.9f, .9f, 1f);
    private static readonly Vector3 DAMAGE_ANIMATION_MAGNITUDE = new Vector3(10f, 10f, 1f);

    public int Index { get; private set; }
    public bool HasCoffin { get { return coffin != null && coffin.gameObject.activeSelf; } }

	/// <summary>
	/// Fades the sprite in from transparent. For imageReg [10, 40], a 300x200 sprite and
	/// scaleFactor 0.5, regPoint becomes (-10, 40 - 100) * 0.5 = (-5, -30) and the final size is
	/// 150x100.
	/// </summary>
	public void Init(int index, string outlawAssetId, string hPFillImageId, string coffinAssetId, Color elementColor, int[] imageReg, float scaleFactor, string deadDissolveEffect, float deadDissolveEffectDuration, string deadExplosionEffect, bool isWarOutlaw, bool isTournamentOutlaw) {
		Index = index;
        this.deadDissolveEffect = deadDissolveEffect;
        this.deadDissolveEffectDuration = deadDissolveEffectDuration;
        this.deadExplosionEffect = deadExplosionEffect;
        this.isWarOutlaw = isWarOutlaw;
        rectTransform = GetComponent<RectTransform>();
		layoutElement = GetComponent<LayoutElement>();
		Sprite outlawSprite = TokenAssetManager.LoadAsset<Sprite>(outlawAssetId);
		regPoint = new Vector2(imageReg[0], imageReg[1]);
		// The x offset is mirrored and the y offset is taken relative to the sprite's vertical
		// centre before scaling.
		regPoint.x *= -1f;
		regPoint.y -= outlawSprite.rect.height / 2f;
		regPoint *= scaleFactor;
		finalWidth = Mathf.RoundToInt(outlawSprite.rect.width * scaleFactor);
		finalHeight = Mathf.RoundToInt(outlawSprite.rect.height * scaleFactor);
		RectTransform shadowRectTransform = shadow.gameObject.GetComponent<RectTransform>();
        shadowRectTransform.sizeDelta = new Vector2(finalWidth, 32f);

        outlaw.sprite = outlawSprite;
		RectTransform outlawRectTransform = outlaw.GetComponent<RectTransform>();
        outlawRectTransform.sizeDelta = new Vector2(finalWidth, finalHeight);
        outlawRectTransform.anchoredPosition += regPoint;
        
        // The sprite renderer copy is only set up when a dissolve effect is configured, because
        // Hide only uses it in that case.
        if (!string.IsNullOrEmpty(deadDissolveEffect)) {
            outlawSpriteRenderer.sprite = outlawSprite;
            outlawSpriteRenderer.transform.localPosition += new Vector3(regPoint.x, regPoint.y);
            outlawSpriteRenderer.transform.localScale = new Vector3(scaleFactor, scaleFactor);
        }

        coffin.sprite = TokenAssetManager.LoadAsset<Sprite>(coffinAssetId);
		RectTransform coffinRectTransform = coffin.GetComponent<RectTransform>();
        coffinRectTransform.sizeDelta = new Vector2(coffin.sprite.rect.width, coffin.sprite.rect.height);
        coffinView = coffin.GetComponent<BattleCoffinView>();

        layoutElement.preferredWidth = finalWidth;
		// The layout element takes the scaled sprite size so the enclosing layout reserves
		// matching space.
		layoutElement.preferredHeight = layoutElement.minHeight = finalHeight;

		// Needs finalWidth, so it must come after the size calculation above.
		ResizeAndSkinHPBar(hPFillImageId);
        
		if (isWarOutlaw || isTournamentOutlaw) {
			GameObject battleEventView = GameObjectUtils.InstantiatePrefab("Battle/BattleEventOutlawEffect", "BattleEventOutlawEffect", transform);
			battleEventView.GetComponent<BattleEventOutlawEffectView>().Init(LocalisationManager.Get(isWarOutlaw ? "war_outlaw" : "tournament_outlaw"));
        }

        initialTextColor = textTurn.color;

        targetIconRectTransform = target.GetComponent<RectTransform>();

        // Zero-duration fade to transparent followed by a fade to opaque gives a fade-in from
        // nothing.
        outlaw.CrossFadeAlpha(0f, 0f, false);
        outlaw.CrossFadeAlpha(1f, FADE_ANIMATION_DURATION, false);
    }

	/// <summary>
	/// The bar gets 80% of the sprite width and the fill keeps its current margin inside the bar.
	/// With finalWidth 150 the bar is 120 wide; if the bar was 100 and the fill 90, the margin is
	/// 10 and the fill becomes 110, which is the full-health width SetHPFill scales.
	/// </summary>
	private void ResizeAndSkinHPBar(string hPFillImageId) {
		RectTransform barHPRectTransform = barHP.GetComponent<RectTransform>();
		RectTransform hPFillRectTransform = hPFillImage.GetComponent<RectTransform>();
        float barHPWidth = HP_BAR_SIZE_FACTOR * finalWidth;
        float widthDiff = barHPRectTransform.rect.width - hPFillRectTransform.rect.width;
        initialHPFillWidth = barHPWidth - widthDiff;

        barHPRectTransform.sizeDelta = new Vector2(barHPWidth, barHPRectTransform.rect.height);

        hPFillRectTransform.sizeDelta = new Vector2(initialHPFillWidth, hPFillRectTransform.rect.height);

        hPFillImage.sprite = TokenAssetManager.LoadAsset<Sprite>(hPFillImageId);
    }

	/// <summary>
	/// Places the turn text at the sprite's top edge, and the attack icon half its scaled height
	/// higher so its bottom sits on that edge.
	/// </summary>
	public void SetUpAttackIcon() {
		RectTransform textTurnRectTransform = textTurn.GetComponent<RectTransform>();
		Vector3 textTurnPos = textTurnRectTransform.anchoredPosition;
		textTurnPos.x += regPoint.x;
		textTurnPos.y = finalHeight + regPoint.y;
        textTurnRectTransform.anchoredPosition = textTurnPos;

        attackIconRectTransform = attackIcon.GetComponent<RectTransform>();
        float attackIconHalfHeight = attackIconRectTransform.rect.height / 2f * attackIconRectTransform.localScale.y;
        Vector3 attackIconPos = attackIconRectTransform.anchoredPosition;
		attackIconPos.x += regPoint.x;
		attackIconPos.y = finalHeight + regPoint.y + attackIconHalfHeight;
        attackIconRectTransform.anchoredPosition = attackIconPos;
		// Ability icons sit 40 above the attack icon centre, attack icons on the left and armor
		// icons on the right; up and down icons share a spot since UpdateAbilityAttributes shows
		// at most one of each pair.
		abilityAttackUpIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, attackIconPos.y + 40f);
        abilityAttackDownIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20f, attackIconPos.y + 40f);
        abilityArmorUpIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(20f, attackIconPos.y + 40f);
        abilityArmorDownIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(20f, attackIconPos.y + 40f);
    }

    public void SetAttackDeathIcon() {
		attackIcon.overrideSprite = deathAttackIconSprite;
		attackIcon.rectTransform.sizeDelta = new Vector2(63f, 49f);
	}

    /// <summary>
    /// Animates the fill width to initialHPFillWidth * fill; with width 110 and fill 0.5 it tweens
    /// to 55. Calls with a fill equal to or above the current one are ignored.
    /// </summary>
    public void SetHPFill(float fill) {
        if (fill < currentFill) {
            currentFill = fill;
            RectTransform hPFillRectTransform = hPFillImage.GetComponent<RectTransform>();
            Go.to(hPFillRectTransform, HP_ANIMATION_DURATION, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(initialHPFillWidth * fill, hPFillRectTransform.rect.height)));
        }
    }

    /// <summary>
    /// Turn 1 makes the attack icon pulse and the text flash; any other value restores their
    /// resting look.
    /// </summary>
    public void SetTextTurn(int turn) {
        HandleAttackIconAnim(turn);
        if (turn == 1) {
            SetTurnColorTween(true);
        } else {
            SetTurnColorTween(false);
        }
        textTurn.text = turn.ToString();
    }

    /// <summary>
    /// The pulse tween is built once and then paused or resumed; the resting scale is set directly
    /// when the pulse stops.
    /// </summary>
    private void HandleAttackIconAnim(int turn) {
        if (attackIconTween != null) {
            attackIconTween.pause();
        }
        if (turn == 1) {
            if (attackIconTween != null) {
                attackIconTween.play();
            } else {
                // Loops forever in ping-pong between the current scale and 0.9.
                attackIconTween = Go.to(attackIconRectTransform, ATTACK_ICON_ANIMATION_DURATION, new GoTweenConfig().vector3Prop("localScale", ATTACK_ICON_ANIMATION_SCALE).setIterations(-1, GoLoopType.PingPong));
            }
        } else {
            attackIconRectTransform.localScale = ATTACK_ICON_SCALE;
        }
    }

    /// <summary>
    /// Any previous flow is destroyed and the text reset first, so a new flow always starts from
    /// the original colour and scale.
    /// </summary>
    private void SetTurnColorTween(bool enabled) {
        if (enabled) {
            DestroyAttackColorTweenFlow();
            ResetAttackText();
            // Colour and scale tweens are inserted at time zero so they run together and ping-pong
            // forever.
            attackTextColorTweenFlow = new GoTweenFlow(new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong));
            GoTween colorTween = Go.to(textTurn, ATTACK_ICON_ANIMATION_DURATION, new GoTweenConfig().colorProp("color", ATTACK_TEXT_WARNING_COLOR));
            GoTween scaleTween = Go.to(textTurn.rectTransform, ATTACK_ICON_ANIMATION_DURATION, new GoTweenConfig().scale(ATTACK_TEXT_SCALE));
            attackTextColorTweenFlow.insert(0f, colorTween);
            attackTextColorTweenFlow.insert(0f, scaleTween);
            attackTextColorTweenFlow.play();
        } else {
            DestroyAttackColorTweenFlow();
            ResetAttackText();
        }
    }

    public void SetSelected(bool selected) {
        // The Equals(null) check also catches a destroyed Unity object that is not a true null
        // reference.
        if (selected != this.selected && target != null && !target.Equals(null)) {
            this.selected = selected;
            // Hides the marker instantly; deselecting leaves it active but transparent.
            target.CrossFadeAlpha(0f, 0f, true);
	        if (selected) {
	            target.gameObject.SetActive(selected);
                target.CrossFadeAlpha(.7f, 0f, true);
                
                if (targetIconTween == null) {
                    // The spinning tween is created on first selection and keeps looping
                    // afterwards.
                    targetIconTween = Go.to(targetIconRectTransform, TARGET_ANIMATION_DURATION, new GoTweenConfig().localRotation(new Vector3(0, 0, 180)).setIterations(-1));
                }
	        }
        }
    }

	/// <summary>
	/// Skips once OnDestroy has run; the half-second delay before Destroy lets the 0.2 second fades
	/// finish.
	/// </summary>
	public void HideAndDestroy() {
		if (destroyed) {
			return;
		}
		outlaw.CrossFadeAlpha(0f, .2f, true);
		shadow.CrossFadeAlpha(0f, .2f, true);
		attackIcon.enabled = false;
        abilityAttackUpIcon.enabled = false;
        abilityAttackDownIcon.enabled = false;
        abilityArmorUpIcon.enabled = false;
        abilityArmorDownIcon.enabled = false;
        textTurn.gameObject.SetActive(false);
		target.gameObject.SetActive(false);
		Destroy(gameObject, .5f);
	}

    /// <summary>
    /// With a dissolve effect, the UI image is swapped for the sprite renderer and its dissolve
    /// amount tweened to 1; otherwise the image fades out over 0.2 seconds. Unrecognised effect
    /// names use the Explosion texture.
    /// </summary>
    public void Hide() {
        if (!string.IsNullOrEmpty(deadDissolveEffect)) {
            outlawSpriteRenderer.gameObject.SetActive(true);
            switch (deadDissolveEffect) {
                case "Burn":
                    spriteColorDissolve.SetTextureType(SpriteColorFX.DisolveTextureType.Burn);
                    break;
                case "Explosion":
                    spriteColorDissolve.SetTextureType(SpriteColorFX.DisolveTextureType.Explosion);
                    break;
                case "Pixel":
                    spriteColorDissolve.SetTextureType(SpriteColorFX.DisolveTextureType.Pixel);
                    break;
                default:
                    spriteColorDissolve.SetTextureType(SpriteColorFX.DisolveTextureType.Explosion);
                    break;
            }
            Go.to(spriteColorDissolve, deadDissolveEffectDuration, new GoTweenConfig().floatProp("DissolveAmount", 1f).setEaseType(GoEaseType.QuadIn));
            outlaw.enabled = false;
        } else {
            outlaw.CrossFadeAlpha(0f, .2f, false);
        }

        if (!string.IsNullOrEmpty(deadExplosionEffect)) {
            // Effect names are looked up under the Battle folder and parented to this view.
            ParticleSystemPool.Instance.GetParticleSystem(string.Format("Battle/{0}", deadExplosionEffect), transform, ParticlePoolGroupType.Battle);
            AudioManager.Instance.PlayEffect("sfx_bomb_explodes");
        }

        shadow.enabled = false;
        barHP.SetActive(false);
        attackIcon.enabled = false;
        abilityAttackUpIcon.enabled = false;
        abilityAttackDownIcon.enabled = false;
        abilityArmorUpIcon.enabled = false;
        abilityArmorDownIcon.enabled = false;
        textTurn.gameObject.SetActive(false);
        target.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sizes the shadow to the coffin width and fades it in over one second while the coffin
    /// appears.
    /// </summary>
    public void ShowCoffin() {
		shadow.enabled = true;
		shadow.GetComponent<RectTransform>().sizeDelta = new Vector2(coffin.sprite.rect.width, 32f);
		shadow.CrossFadeAlpha(0f, 0f, false);
		shadow.CrossFadeAlpha(1f, 1f, false);
		coffin.GetComponent<BattleCoffinView>().Appear();
	}

	/// <summary>
	/// Tweens back to positionBeforeAttack, so GetAttackBuildUpTween must have been called earlier
	/// for the same attack.
	/// </summary>
	public GoTween GetAttackOutTween(Vector3 targetPosition) {
		float x = targetPosition.x - transform.position.x;
		float y = targetPosition.y - transform.position.y;
		
		Vector3 positionOffset = new Vector3(x, y, 0);
		positionOffset.Normalize();
		positionOffset.Scale(attackTweenInPositionOffset);

		GoTween tween = GoKitTweenExtensions.localPositionTo(rectTransform, attackTweenOutAnimationSetting.duration, positionBeforeAttack);
		tween.easeType = attackTweenOutAnimationSetting.easeType;
		return tween;
	}

	/// <summary>
	/// Lunges toward the target from positionBeforeAttack: the direction to the target is
	/// normalised and scaled component-wise by attackTweenInPositionOffset. A target straight to
	/// the right gives (1, 0) and an offset of (50, 0).
	/// </summary>
	public GoTween GetAttackInTween(Vector3 targetPosition) {
		float x = targetPosition.x - transform.position.x;
		float y = targetPosition.y - transform.position.y;
		
		Vector3 positionOffset = new Vector3(x, y, 0);
		positionOffset.Normalize();
		positionOffset.Scale(attackTweenInPositionOffset);
		
		GoTween tween = GoKitTweenExtensions.localPositionTo(rectTransform, attackTweenInAnimationSetting.duration, positionBeforeAttack + positionOffset);
		tween.easeType = attackTweenInAnimationSetting.easeType;
		return tween;
	}

	/// <summary>
	/// Records the pre-attack position, then pulls back against the target direction; a target to
	/// the right gives a move of (-10, 0).
	/// </summary>
	public GoTween GetAttackBuildUpTween(Vector3 targetPosition) {
		positionBeforeAttack = rectTransform.localPosition;
		float x = targetPosition.x - transform.position.x;
		float y = targetPosition.y - transform.position.y;
		
		Vector3 positionOffset = new Vector3(x, y, 0);
		positionOffset.Normalize();
		positionOffset.Scale(attackTweenBuildUpPositionOffset);

		GoTween tween = GoKitTweenExtensions.localPositionTo(rectTransform, attackTweenBuildUpAnimationSetting.duration, rectTransform.localPosition - positionOffset);
		tween.easeType = attackTweenBuildUpAnimationSetting.easeType;
		return tween;
	}

    /// <summary>
    /// Remembers the world position so the shake can be undone on completion; the HP change and
    /// damage text wait for the tween's init handler.
    /// </summary>
    public GoTween GetDamageTween(float hPFill, int damage, SMElement element) {
		position = transform.position;
        GoTween goTween = GoKitTweenExtensions.shake(transform, DAMAGE_ANIMATION_DURATION, DAMAGE_ANIMATION_MAGNITUDE);
        goTween.customData = new DamageTweenData(hPFill, damage, element);
        goTween.setOnInitHandler(OnDamageAnimationInit);
        goTween.setOnCompleteHandler(OnDamageAnimationComplete);
        return goTween;
    }

    /// <summary>
    /// Runs when the shake starts, so the bar and the number appear together with the hit.
    /// </summary>
    private void OnDamageAnimationInit(AbstractGoTween tween) {
		DamageTweenData data = (DamageTweenData)tween.customData;
		float hPFill = data.hPFill;
		SetHPFill(hPFill);
		InitDamageText(data.damage, data.element);		
	}

	/// <summary>
	/// Skips when the pooled object reports as destroyed. Scale grows with damage relative to the
	/// group's average attack: damage 500 with average 100 gives 0.7 + 500 / 1000 * 0.4 = 0.9.
	/// </summary>
	private void InitDamageText(int damage, SMElement element) {
		GameObject damageTextObject = BattleView.DamageTextPool.Get();
		if (damageTextObject.gameObject.Equals(null)) {
			return;
		}
		damageTextObject.SetActive(true);
		damageTextObject.transform.parent = transform;
		damageTextObject.transform.localPosition = Vector3.zero;
		float scale = .7f + (damage / (BattleOutlawGroup.Instance.AverageAttack * 10f)) * ATTACK_ICON_ANIMATION_DURATION;
		damageTextObject.transform.localScale = new Vector3(scale, scale, 1f);
		GoTweenFlow tweenFlow = new GoTweenFlow();
		tweenFlow.customData = damageTextObject;
		tweenFlow.setOnCompleteHandler(OnAlphaOutComplete);
		Text damageText = damageTextObject.GetComponent<Text>();
		damageText.text = damage.ToString("n0");
		damageText.color = new Color(element.colorR, element.colorG, element.colorB, 0f);
		GoTween alphaInTween = Go.to(damageText, .3f, new GoTweenConfig().colorProp("color", new Color(element.colorR, element.colorG, element.colorB, 1f)));
		alphaInTween.easeType = GoEaseType.QuadIn;
		GoTween alphaOutTween = Go.to(damageText, .7f, new GoTweenConfig().colorProp("color", new Color(element.colorR, element.colorG, element.colorB, 0f)));
		alphaOutTween.easeType = GoEaseType.QuadOut;
        // Relative move of up to 50 either side and 100 up over two seconds; the fade-out starts
        // at 1.5 seconds and ends at 2.2, when the flow completes and the text returns to the
        // pool.
        GoTween moveTween = GoKitTweenExtensions.positionTo(damageTextObject.GetComponent<RectTransform>(), 2f, new Vector3(UnityEngine.Random.Range(-50f, ATTACK_ANIMATION_POSITION_OFFSET), 100f), true);
        moveTween.easeType = GoEaseType.QuintOut;
		tweenFlow.insert(0f, alphaInTween);
		tweenFlow.insert(0f, moveTween);
		tweenFlow.insert(1.5f, alphaOutTween);
		tweenFlow.play();
	}

	/// <summary>
	/// Returns the text object to the pool only if it still exists, then frees the flow.
	/// </summary>
	private void OnAlphaOutComplete(AbstractGoTween tween) {
		if (tween.customData != null && !tween.customData.Equals(null)) {
			BattleView.DamageTextPool.Return(tween.customData as GameObject);
		}
		tween.destroy();
	}

	/// <summary>
	/// Position is restored even for a living outlaw so the shake leaves no drift. The dead flag
	/// makes death handling run at most once, and only an exact zero fill counts as death.
	/// </summary>
	private void OnDamageAnimationComplete(AbstractGoTween tween) {
		transform.position = position;
		if (!dead) {
			float hPFill = ((DamageTweenData)tween.customData).hPFill;
			if (hPFill == 0f) {
				dead = true;
				Hide();

                // Two extra seconds keep isAnimating true through the death effects.
                timeTillDeathAnimationsComplete += 2f;
                isAnimating = true;
                EventManager.DispatchEvent(this, "BattleViewEvent.ENEMY_OUTLAW_DEAD");

                // A war outlaw gets its particle only while the guild war runs and is not
                // complete; otherwise cobalt is checked before oil, and the no-oil particle is the
                // fallback.
                if (isWarOutlaw) {
                    Guild guild = AppModel.Instance._User.Guild;
                    bool isInWar = guild.IsInWarfare && !guild.Warfare.HasComplete;
                    if (isInWar) {
                        ParticleSystemPool.Instance.GetParticleSystem("Battle/BattleOutlawInfamyDeath", shadow.transform, ParticlePoolGroupType.Battle);
                    }
                } else if (showCobaltAnimationOnDeath) {
                    ParticleSystemPool.Instance.GetParticleSystem("Battle/BattleOutlawCobaltDeath", shadow.transform, ParticlePoolGroupType.Battle);
				} else if (showOilAnimationOnDeath) {
					ParticleSystemPool.Instance.GetParticleSystem("Battle/BattleOutlawOilDeath", shadow.transform, ParticlePoolGroupType.Battle);
				} else {
					ParticleSystemPool.Instance.GetParticleSystem("Battle/BattleOutlawNoOilDeath", shadow.transform, ParticlePoolGroupType.Battle);
				}
			}
		}
	}
	
	/// <summary>
	/// isAnimating is recomputed each frame, so setting it elsewhere only lasts until the next
	/// Update.
	/// </summary>
	public void Update() {
        if (timeTillDeathAnimationsComplete > 0f) {
			timeTillDeathAnimationsComplete -= Time.deltaTime;
		}

        isAnimating = timeTillDeathAnimationsComplete > 0f || coffinView.CoffinIsAnimating;

		// Rounds fractional anchored positions to whole pixels, for example x 12.4 becomes 12.
		if (rectTransform.anchoredPosition.x % 1f > 0f || rectTransform.anchoredPosition.y % 1f > 0f) {
			rectTransform.anchoredPosition = new Vector2(Mathf.RoundToInt(rectTransform.anchoredPosition.x), Mathf.RoundToInt(rectTransform.anchoredPosition.y));
		}
	}

    /// <summary>
    /// The attack modifier comes from the wrapped outlaw and the armor modifier from the battle
    /// outlaw; a zero modifier hides both icons of that pair.
    /// </summary>
    public void UpdateAbilityAttributes(BattleEnemyOutlaw outlaw) {
        abilityAttackUpIcon.gameObject.SetActive(outlaw._Outlaw.AttackModifier > 0);
        abilityAttackDownIcon.gameObject.SetActive(outlaw._Outlaw.AttackModifier < 0);
        abilityArmorUpIcon.gameObject.SetActive(outlaw.ArmorModifier > 0);
        abilityArmorDownIcon.gameObject.SetActive(outlaw.ArmorModifier < 0);
    }

    private void ResetAttackText() {
        textTurn.color = initialTextColor;
        textTurn.transform.localScale = Vector3.one;
    }

    private void DestroyAttackIconTween() {
        if (attackIconTween != null) {
            attackIconTween.destroy();
        }
    }

    private void DestroyAttackColorTweenFlow() {
        if (attackTextColorTweenFlow != null) {
            attackTextColorTweenFlow.destroy();
        }
    }

    private void DestroyTargetIconTween() {
        if (targetIconTween != null) {
            targetIconTween.destroy();
        }
    }

    /// <summary>
    /// Stops the looping tweens and marks the view so HideAndDestroy and OnPointerDown ignore later
    /// calls.
    /// </summary>
    private void OnDestroy() {
        DestroyAttackIconTween();
        DestroyAttackColorTweenFlow();
        DestroyTargetIconTween();
        destroyed = true;
    }

    /// <summary>
    /// Taps on a dead or destroyed outlaw raise no event.
    /// </summary>
    public void OnPointerDown() {
        if (!dead && !destroyed) {
            EventManager.DispatchEvent(this, "BattleViewEvent.ENEMY_OUTLAW_TAP");
        }
    }
}

/// <summary>
/// Carries the hit's fill, damage and element from GetDamageTween to its init and complete handlers
/// through the tween's custom data.
/// </summary>
public struct DamageTweenData {
    public float hPFill;
	public int damage;
    public SMElement element;

    public DamageTweenData(float hPFill, int damage, SMElement element) {
        this.hPFill = hPFill;
        this.damage = damage;
        this.element = element;
    }
}
