/*
 * Maps an outlaw's rarity number to a localised label. Values 5 to 8 have their own keys, and any
 * other value, including those below 5, gets the "rarity_rare" label.
 */
using UnityEngine;

public static class OutlawInfoUtils {

	public static string GetRarityLabel (SMOutlaw outlaw) {
		string label;
		
		if (outlaw.rarity == 5) {
			label = LocalisationManager.Get ("rarity_very_rare");
		} else if (outlaw.rarity == 6) {
			label = LocalisationManager.Get ("rarity_super_rare");
		} else if (outlaw.rarity == 7) {
			label = LocalisationManager.Get ("rarity_ultra_rare");
		} else if (outlaw.rarity == 8) {
			label = LocalisationManager.Get ("rarity_most_wanted");
		} else {
			label = LocalisationManager.Get ("rarity_rare");
		}
		
		return label;
	}
}
