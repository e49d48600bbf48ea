/*
 * Shows the coffin by activating it and playing the Appear animator state. CoffinIsAnimating stays
 * true until OnAppearAnimationComplete is called.
 */
using UnityEngine;

public class BattleCoffinView : MonoBehaviour
{
    public bool CoffinIsAnimating { get; set; }

    public void OnAppearAnimationComplete()
    {
        CoffinIsAnimating = false;
    }

    public void OnCoffinFirstAppear()
    {
        AudioManager.Instance.PlayEffect("sfx_coffin_appear", false);
    }

    public void Appear()
    {
        CoffinIsAnimating = true;
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("Appear");
    }

    public void StopAnimation()
    {
        GetComponent<Animator>().enabled = false;
    }

}
