/*
 * Keeps the outlaw sorting choice in PlayerPrefs as an int under one key, and reads 0 when nothing
 * is stored.
 */
using UnityEngine;

public static class OutlawOptionsManager {

	public static void SetSortingOption (OutlawSortingOption option) {
		PlayerPrefs.SetInt ("OutlawSortingOption", (int)option);
	}

	public static OutlawSortingOption CurrentSortingOption {
		get {
			int valueInt = PlayerPrefs.GetInt ("OutlawSortingOption", 0);
			
			return (OutlawSortingOption)valueInt;
		}
	}
}
