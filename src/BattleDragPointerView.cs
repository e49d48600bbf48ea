/*
 * Loops a pointer along a list of positions to show a drag path. Every point is shifted by OFFSET
 * and BattleView.VerticalCameraOffset. Each leg is one tween whose completion starts the next leg,
 * and after the last point the pointer jumps back to the first. A particle trail turns on 0.15 s
 * after each leg begins and turns off after the last leg.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleDragPointerView : MonoBehaviour {
    public ParticleSystem _particleSystem;

    private const float ANIMATION_DURATION = 1f;
    private static Vector2 OFFSET = new Vector2(32f, -32f);
    private List<Vector3> positions;
    private RectTransform rectTransform;
    private int positionIndex;
    private GoTween tween;
    private Coroutine activateParticleSystemCoroutine;
    private bool destroyed;

    /// <summary>
    /// positions needs at least two entries, because the first leg already reads positions[1].
    /// </summary>
    public void Init(List<Vector3> positions) {
        this.positions = positions;
        rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = (Vector2)positions[0] + OFFSET + BattleView.VerticalCameraOffset;
        _particleSystem.gameObject.SetActive(false);
        ProcessNextMovement();
    }

    private void ProcessNextMovement() {
        if(tween != null) {
            tween.destroy();
        }
        positionIndex ++;
        // With 3 points, the legs go to index 1 and then 2. Next the pointer jumps to point 0 and
        // heads for index 1 again.
        if(positionIndex == positions.Count) {
            rectTransform.anchoredPosition = (Vector2)positions[0] + OFFSET + BattleView.VerticalCameraOffset;
            positionIndex = 1;
        }
        tween = rectTransform.anchoredPositionTo(ANIMATION_DURATION, (Vector2)positions[positionIndex] + OFFSET + BattleView.VerticalCameraOffset);
        tween.easeType = GoEaseType.QuadInOut;
        tween.setOnInitHandler(OnAnimationInit);
        tween.setOnCompleteHandler(OnAnimationComplete);
    }

    private void OnAnimationInit(AbstractGoTween tween) {
        activateParticleSystemCoroutine = CoroutineManager.Instance.ExternalStartCoroutine(this.DelayedActivateParticleSystem());
    }

    private IEnumerator DelayedActivateParticleSystem() {
        yield return new WaitForSeconds(0.15f);
        // The coroutine runs on CoroutineManager rather than on this object, so it can outlive it.
        // This flag stops it from touching a destroyed trail.
        if(destroyed == false) {
            _particleSystem.gameObject.SetActive(true);
        }
    }

    private void OnAnimationComplete(AbstractGoTween tween) {
        // The trail is turned off before the jump back to the first point, so that jump leaves no
        // streak.
        if(positionIndex == positions.Count - 1) {
            _particleSystem.gameObject.SetActive(false);
        }
        ProcessNextMovement();
    }

    private void OnDestroy() {
        destroyed = true;
        Destroy(_particleSystem);
        if(activateParticleSystemCoroutine != null) {
            CoroutineManager.Instance.ExternalStopCoroutine(activateParticleSystemCoroutine);
            activateParticleSystemCoroutine = null;
        }
        tween.destroy();
    }
}
