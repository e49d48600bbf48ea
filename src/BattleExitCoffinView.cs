/*
 * Shows a coffin sprite for a rarity, capping rarity at 7, so rarity 9 loads coffin_7.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleExitCoffinView : MonoBehaviour {
	public Image coffin;

	public void Init(int rarity) {
        int minRarity = Mathf.Min(7, rarity);
        coffin.sprite = TokenAssetManager.LoadAsset<Sprite>(string.Format("coffin_{0}", minRarity));
    }
}
