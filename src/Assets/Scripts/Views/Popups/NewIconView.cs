/*
 * Shows a siren light marking something as new. Switching it on swaps to the lit image and starts
 * three endless tweens: two glow images fade toward transparent and back, and the spinner turns to
 * 180 degrees over and over. Switching it off swaps back to the unlit image. Tweens are destroyed
 * before a restart and when the object is destroyed.
 */
using Pellabex.UI;
using UnityEngine;
using UnityEngine.UI;

public class NewIconView : MonoBehaviour
{
    public Image spikeGlow;
    public Image shineTop;
    public Image sirenSpinner;
    public Image lightOff;
    public Image lightOn;

    private GoTween glowTween;
    private GoTween glowTopTween;
    private GoTween spinTween;

    public float spinDuration = 0.5f;

    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            EnableLight();
        }
        else
        {
            DisableLight();
        }
    }

    private void DisableLight()
    {
        lightOff.gameObject.SetActive(true);
        lightOn.gameObject.SetActive(false);
    }

    private void EnableLight()
    {
        lightOff.gameObject.SetActive(false);
        lightOn.gameObject.SetActive(true);

        StartLightTween();
    }

    private void StartLightTween()
    {
        // Old tweens are destroyed first, so repeated activation does not stack tweens on the same
        // images.
        DestroyLightTween();
        // An iteration count of -1 loops forever, and PingPong plays each fade forward and then
        // back.
        glowTween = Go.to(spikeGlow, spinDuration, new GoTweenConfig().colorProp("color", new Color(255, 255, 255, 0)).setIterations(-1, GoLoopType.PingPong));
        glowTopTween = Go.to(shineTop, spinDuration, new GoTweenConfig().colorProp("color", new Color(255, 255, 255, 0)).setIterations(-1, GoLoopType.PingPong));
        // RestartFromBeginning jumps back to the start rotation after each spinDuration, instead
        // of reversing.
        spinTween = Go.to(sirenSpinner.transform, spinDuration, new GoTweenConfig()
            .localRotation(new Vector3(0, 0, 180))
            .setIterations(-1, GoLoopType.RestartFromBeginning));

    }

    private void DestroyLightTween()
    {
        if (glowTween != null)
        {
            glowTween.destroy();
            glowTween = null;
        }
        if (glowTopTween != null)
        {
            glowTopTween.destroy();
            glowTopTween = null;
        }
        if (spinTween != null)
        {
            spinTween.destroy();
            spinTween = null;
        }
    }

    private void OnDestroy()
    {
        DestroyLightTween();
    }
}
