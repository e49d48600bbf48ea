/*
 * Shows a closed pack reward and turns its first tap into an event. Init picks a pack mesh and a
 * texture from rarity. OnShowAnimationComplete switches from the root animation to the pack's own
 * animator and accepts taps. Only the first tap after that plays sounds and dispatches
 * PACK_DROP_TAP.
 */
using UnityEngine;

public class MachinePackDropView : MonoBehaviour
{
    public GameObject pack;

    private bool disabled = true;

    public void Init(int rarity)
    {
        // Rarity is capped at 7 for both mesh and texture choice.
        rarity = Mathf.Min(rarity, 7);

        // Rarity up to 2 uses mesh 1, 3–4 use mesh 2, 5–7 mesh 3; e.g. rarity 4 loads
        // "drop_pack_2" with texture "drop_pack_txt_4".
        int packType = 3;
        if (rarity <= 2)
        {
            packType = 1;
        } else if (rarity <= 4)
        {
            packType = 2;
        }

        var packGo = TokenAssetManager.LoadAsset<GameObject>(string.Format("drop_pack_{0}", packType), false);
        pack.GetComponent<MeshFilter>().sharedMesh = packGo.GetComponent<MeshFilter>().sharedMesh;

        var texture = TokenAssetManager.LoadAsset<Texture2D>(string.Format("drop_pack_txt_{0}", rarity), false);
        pack.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);

    }

    void OnMouseDown()
    {
        if (!disabled)
        {
            // Disabled first, so the tap event fires only once.
            disabled = true;

            AudioManager.Instance.PlayEffect("sfx_action", false);
            AudioManager.Instance.Execute(new PlayDelayed(AudioChannel.Effects, "sfx_pack_reveal", 0.5f));

            EventManager.DispatchEvent(this, "MachineViewEvent.PACK_DROP_TAP", null);
        }
    }
    public void OnShowAnimationComplete()
    {
        GetComponent<Animator>().enabled = false;
        pack.GetComponent<Animator>().enabled = true;
        // Taps count only from here on, after the entry animation.
        disabled = false;
    }
}
