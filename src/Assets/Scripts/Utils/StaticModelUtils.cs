/*
 * Queries the static game data held by AppModel. Most lookups scan a type's dictionary linearly
 * and return the first match, or null when nothing matches. Level helpers turn admin tuning values
 * into XP thresholds and progress fractions. Slot helpers cache the slot table on first use. The
 * war and tournament helpers compare schedules parsed by TimeUtils against the device clock
 * shifted by AppModel's time offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class StaticModelUtils {

	/// <summary>
	/// Loaded lazily by CanBuySlot or GetNextOutlawSlot, whichever runs first, and then shared by
	/// both.
	/// </summary>
	private static Dictionary<string, SMOutlawSlot> outlawSlots;
	
	
	public static SMScene GetSceneByIndex(int index) {
		
		Dictionary<string, SMScene> modelObjects = AppModel.Instance.GetStaticModel<SMScene>();
		
		foreach (SMScene scene in modelObjects.Values) {
			
			if (scene.index == index) {
				
				return scene;
				
			}
			
		}
		
		return null;
		
	}


	/// <summary>
	/// Rolls Unity's random value on every call, so the same group can pass or fail on repeated
	/// calls; all six conditions must hold.
	/// </summary>
	public static bool IsGroupActive(SMGroup group) {

		AppModel appModel = AppModel.Instance;
		TokenAdminModel adminModel = appModel.AdminModel;

		Dictionary<string, SMVersion> versions = appModel.GetStaticModel<SMVersion>();
		// The dictionary indexer throws if the admin version id or a group's version ids are not
		// present in the version table.
		int versionNumber = versions[adminModel.version].number;
		SMPlatform platform = appModel.GetStaticModelObject<SMPlatform>(PlatformUtils.GetPlatformString());

		int groupMinVersion = versions[group._minGameVersion.Id].number;
		int groupMaxVersion = versions[group._maxGameVersion.Id].number;

		// percent is stored out of 100; a percent of 25 becomes 0.25, so a roll below 0.25 passes.
		float percent = group.percent / 100.0f;
		// Date and time strings are concatenated without a separator to match the format; if a
		// string fails to parse, ParseTime substitutes the current time.
		DateTime start = TimeUtils.ParseTime(group.startDate + group.startTime, "yyyy-MM-ddHH:mm:ss");
		DateTime end = TimeUtils.ParseTime(group.endDate + group.endTime, "yyyy-MM-ddHH:mm:ss");

		if (UnityEngine.Random.value < percent 
		    && versionNumber >= groupMinVersion 
		    && versionNumber <= groupMaxVersion 
		    && appModel.ServerTime >= start 
		    && appModel.ServerTime <= end 
		    && group._platforms.Contains(platform)) {
			return true;
		}

		return false;
	}


	public static SMUserLevel GetUserLevelByLevel(int level) {
		
		Dictionary<string, SMUserLevel> levels = AppModel.Instance.GetStaticModel<SMUserLevel>();
		
		foreach (SMUserLevel smLevel in levels.Values) {
			
			if (smLevel.level == level) {
				
				return smLevel;
				
			}
			
		}
		
		return null;
		
	}
	
	public static SMGuildLevel GetGuildLevelByLevel(int level) {
		
		Dictionary<string, SMGuildLevel> levels = AppModel.Instance.GetStaticModel<SMGuildLevel>();
		
		foreach (SMGuildLevel smLevel in levels.Values) {
			
			if (smLevel.level == level) {
				
				return smLevel;
				
			}
			
		}
		
		return null;
		
	}
	
	/// <summary>
	/// Returns the larger of a power curve and a linear floor. Example: multiplier 2, tier 1000,
	/// cap 11, curve factor 2, base 30, level 6: normalized 0.5, curve 2000 × 0.25 = 500, linear 5
	/// × 30 = 150, result 500. Level 1 always yields 0.
	/// </summary>
	public static int GetRequiredXPForOutlawLevel(int level, float outlawMaxXPTier) {

		TokenAdminModel adminModel = AppModel.Instance.AdminModel;
		float maxXPForLevel = adminModel.maxXPTierMultiplierFactor * outlawMaxXPTier;
		float normalizedLevel = (level-1.0f) / (adminModel.outlawLevelCap-1.0f);
		float xpFromCurve = maxXPForLevel * Mathf.Pow(normalizedLevel, adminModel.outlawLevelCurveFactor);
		float xpFromStaticFactor = (level-1.0f) * adminModel.outlawBaseLevel;
		
		return Mathf.RoundToInt(Mathf.Max(xpFromCurve, xpFromStaticFactor));
	}
	
	/// <summary>
	/// Gives the fraction of the way from this level's threshold to the next; level 3 at 100, level
	/// 4 at 300 and xp 150 give 50 / 200 = 0.25. Both level and level + 1 must exist.
	/// </summary>
	public static float GetUserLevelProgress(int level, int xp) {
		
		// At the cap there is no next level to divide by, so progress reports 0.
		if (level == AppModel.Instance.AdminModel.userLevelCap) {

			return 0.0f;

		}
		
		float xpForCurrentLevel = GetUserLevelByLevel(level).xPRequired;
		float xpForNextLevel = GetUserLevelByLevel(level + 1).xPRequired;
		float xpDifference = xpForNextLevel - xpForCurrentLevel;
		float xpDifferenceFromCurrentLevel = xp - xpForCurrentLevel;
		
		return xpDifferenceFromCurrentLevel / xpDifference;
	}

	
	/// <summary>
	/// Walks levels upward until a level's requirement exceeds xp, then returns the last level
	/// reached. Since level 1 needs 0 XP, any xp of 0 or more returns at least 1.
	/// </summary>
	public static int GetOutlawLevelFromXP(int xp, float outlawMaxXPTier) {
		
		int level = 0;
		int xpRequired;
		
		do {
			
			level++;
			xpRequired = GetRequiredXPForOutlawLevel(level, outlawMaxXPTier);
			
		} while(xpRequired <= xp);
		
		return level - 1;
	}


	/// <summary>
	/// Checks only the next slot; with 3 owned slots it looks for slotNumber 8. Currencies other
	/// than Oil and Cobalt skip the cost check and return true. If no slot matches, the result is
	/// false.
	/// </summary>
	public static bool CanBuySlot()
    {
	    if (outlawSlots == null)
        {
            outlawSlots = AppModel.Instance.GetStaticModel<SMOutlawSlot>();
        }

	    var userModel = AppModel.Instance._User;

	    foreach (var key in outlawSlots.Keys)
	    {
	        var outlawSlot = outlawSlots[key];
	        // Owned slots plus 5 give the next slot number; the same rule appears in
	        // GetNextOutlawSlot.
	        if (userModel.Slots + 5 == outlawSlot.slotNumber)
	        {
	            if (!outlawSlot.purchasable)
	                return false;
                
	            switch (outlawSlot.currency)
	            {
	                case "Oil":
	                    if (outlawSlot.cost > userModel.Oil)
	                        return false;
	                    break;

	                case "Cobalt":
	                    if (outlawSlot.cost > userModel.Cobalt)
	                        return false;
	                    break;
	            }

	            return true;
	        }
	    }

        return false;
	}


    /// <summary>
    /// Returns the slot record that CanBuySlot would evaluate, or null.
    /// </summary>
    public static SMOutlawSlot GetNextOutlawSlot()
    {
        if (outlawSlots == null)
        {
            outlawSlots = AppModel.Instance.GetStaticModel<SMOutlawSlot>();
        }

        var userModel = AppModel.Instance._User;

        foreach (var key in outlawSlots.Keys)
	    {
	        var outlawSlot = outlawSlots[key];
	        if (userModel.Slots + 5 == outlawSlot.slotNumber)
	        {
	            return outlawSlot;
	        }
	    }

        return null;
    }


    /// <summary>
    /// Takes the boss only from an encounter flagged boss whose order equals the encounter count,
    /// and uses the first drop-pool outlaw sharing its drop pool.
    /// </summary>
    public static SMOutlaw GetMissionBoss(SMMission mission) {

		List<SMDropPoolOutlaw> resources = AppModel.Instance.GetStaticModel<SMDropPoolOutlaw>().Values.ToList();
		SMOutlaw missionBoss = null;

		foreach (SMEncounter encounter in mission._encounters) {

			SMDropPool missionDropPool = encounter._dropPool;

			foreach (SMDropPoolOutlaw dropPoolOutlaw in resources) {

				// The missionBoss == null check keeps the first match even if later encounters
				// also qualify.
				if (dropPoolOutlaw._dropPool == missionDropPool && encounter.boss && encounter.order == mission._encounters.Count() && missionBoss == null) {

					missionBoss = dropPoolOutlaw._outlaw;
					break;

				}

			}
			
		}
		
		return missionBoss;
		
	}

	/// <summary>
	/// Returns the first war, in dictionary order, whose window contains now; the start is
	/// inclusive and the end is exclusive.
	/// </summary>
	public static SMWar GetOpenWar() {

		TimeSpan offset = AppModel.Instance.TimeOffset;
		// Local device time is compared with the parsed times after the server offset has been
		// added to them.
		DateTime now = DateTime.Now;

		Dictionary<string, SMWar> wars = AppModel.Instance.GetStaticModel<SMWar>();

		foreach (SMWar war in wars.Values) {

			DateTime startTime;
			DateTime endTime;

			startTime = TimeUtils.ParseTime(war.startDate + war.startTime, "yyyy-MM-ddHH:mm:ss").Add(offset);
			endTime = TimeUtils.ParseTime(war.endDate + war.endTime, "yyyy-MM-ddHH:mm:ss").Add(offset);

			if (now >= startTime && now < endTime) {

				return war;

			}

		}

		return null;

	}

	/// <summary>
	/// A tournament counts as open only during its registration window: a start of 12:00 with a
	/// duration of 30 is open from 12:00 up to, but not including, 12:30.
	/// </summary>
	public static SMTournament GetOpenTournament() {

		TimeSpan offset = AppModel.Instance.TimeOffset;
		DateTime now = DateTime.Now;

		Dictionary<string, SMTournament> tournaments = AppModel.Instance.GetStaticModel<SMTournament>();

		foreach (SMTournament tournament in tournaments.Values) {

			DateTime startTime;
			DateTime endTime;

			startTime = TimeUtils.ParseTime(tournament.startDate + tournament.startTime, "yyyy-MM-ddHH:mm:ss").Add(offset);
			endTime = startTime.AddMinutes(tournament.registrationDuration);

			if (now >= startTime && now < endTime) {

				return tournament;

			}

		}

		return null;

	}
}
