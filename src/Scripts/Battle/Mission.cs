/*
 * Holds one mission's run. The constructor turns the server's start reply into the mission's
 * static object, its seed and an ordered encounter list. Each encounter's drop pool outlaws,
 * outlaw drop indexes, oil drop index and cobalt drop index go into dictionaries keyed by the
 * encounter's id. Battle code walks the encounters with NextEncounter and CurrentEncounter, looks
 * up drop data by encounter id, and tallies drop count, oil, cobalt and dropped outlaws through
 * the setters. The tallies start at zero and only callers change them; nothing here checks them
 * against the drop data.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The mission being played: its static data, the encounters the server picked with their enemies and drops, and what has dropped so far.
/// Built from the reply of the battle/mission/start service.
/// </summary>
public class Mission
{
	/// <summary>
	/// Kept in the server's order. The four dictionaries below are keyed by encounter id, so an
	/// encounter listed twice shares one set of drop data: the later entry's.
	/// </summary>
	private readonly List<SMEncounter> encounters = new List<SMEncounter>();
	private readonly Dictionary<string, List<SMDropPoolOutlaw>> dropPoolOutlaws = new Dictionary<string, List<SMDropPoolOutlaw>>();
	private readonly Dictionary<string, int[]> outlawDropIndexes = new Dictionary<string, int[]>();
	private readonly Dictionary<string, int> oilDropIndexes = new Dictionary<string, int>();
	private readonly Dictionary<string, int> cobaltDropIndexes = new Dictionary<string, int>();

	////////////////////
	// INIT METHODS
	////////////////////

	/// <summary>
	/// Reads {mission, seed, encounters: [{encounter, outlaws: [dropPoolOutlawId], outlawDrops: [index], oilDrop, cobaltDrop}]}.
	/// </summary>
	public Mission(Dictionary<string, object> data)
	{
		AppModel appModel = AppModel.Instance;
		this._Mission = appModel.GetStaticModelObject<SMMission>(data["mission"] as string);
		this.Seed = Convert.ToInt32(data["seed"]);
		// Starts empty; AddDroppedOutlaw makes each encounter's list on that encounter's first
		// drop.
		this.DroppedOutlaws = new Dictionary<string, List<int>>();
		foreach (object item in (List<object>)data["encounters"])
		{
			Dictionary<string, object> encounterData = (Dictionary<string, object>)item;
			SMEncounter encounter = appModel.GetStaticModelObject<SMEncounter>(encounterData["encounter"] as string);
			List<SMDropPoolOutlaw> outlaws = new List<SMDropPoolOutlaw>();
			foreach (object outlawId in (List<object>)encounterData["outlaws"])
			{
				outlaws.Add(appModel.GetStaticModelObject<SMDropPoolOutlaw>(outlawId as string));
			}
			List<object> drops = (List<object>)encounterData["outlawDrops"];
			this.encounters.Add(encounter);
			this.dropPoolOutlaws[encounter.Id] = outlaws;
			this.outlawDropIndexes[encounter.Id] = drops.ConvertAll(index => Convert.ToInt32(index)).ToArray();
			this.oilDropIndexes[encounter.Id] = Convert.ToInt32(encounterData["oilDrop"]);
			this.cobaltDropIndexes[encounter.Id] = Convert.ToInt32(encounterData["cobaltDrop"]);
		}
	}

	////////////////////
	// PROPERTIES
	////////////////////

	public string Id
	{
		get { return this._Mission.Id; }
	}

	public SMMission _Mission { get; private set; }

	public int Seed { get; private set; }

	public SMEncounter[] Encounters
	{
		// A new array on each call, so changing it leaves the mission's list as it is.
		get { return this.encounters.ToArray(); }
	}

	public int EncounterCount
	{
		get { return this.encounters.Count; }
	}

	public int CurrentEncounterIndex { get; private set; }

	public SMEncounter CurrentEncounter
	{
		// Throws once NextEncounter has moved the index past the last encounter, or when there are
		// no encounters.
		get { return this.encounters[this.CurrentEncounterIndex]; }
	}

	public bool IsMissionComplete
	{
		// True from the last encounter on: with 3 encounters, index 2 gives 2 >= 2; with none, 0
		// >= -1 is true at once.
		get { return this.CurrentEncounterIndex >= this.encounters.Count - 1; }
	}

	public int DropCount { get; private set; }

	public int Oil { get; private set; }

	public int Cobalt { get; private set; }

	public Dictionary<string, List<int>> DroppedOutlaws { get; private set; }

	////////////////////
	// PUBLIC METHODS
	////////////////////

	public void NextEncounter()
	{
		this.CurrentEncounterIndex++;
	}

	public void SetDropCount(int count)
	{
		this.DropCount = count;
	}

	public void IncreaseDropCount()
	{
		this.DropCount++;
	}

	public void SetOil(int oil)
	{
		this.Oil = oil;
	}

	public void IncreaseOil(int oil)
	{
		this.Oil += oil;
	}

	public void SetCobalt(int cobalt)
	{
		this.Cobalt = cobalt;
	}

	public void IncreaseCobalt(int cobalt)
	{
		this.Cobalt += cobalt;
	}

	public List<SMDropPoolOutlaw> GetDropPoolOutlaws(string encounterId)
	{
		// Each of these lookups throws KeyNotFoundException for an id that was not in the start
		// reply.
		return this.dropPoolOutlaws[encounterId];
	}

	public int[] GetOutlawDropIndexes(string encounterId)
	{
		return this.outlawDropIndexes[encounterId];
	}

	public int GetOilDropIndex(string encounterId)
	{
		return this.oilDropIndexes[encounterId];
	}

	public int GetCobaltDropIndex(string encounterId)
	{
		return this.cobaltDropIndexes[encounterId];
	}

	public void AddDroppedOutlaw(string encounterId, int index)
	{
		if (!this.DroppedOutlaws.ContainsKey(encounterId))
		{
			this.DroppedOutlaws[encounterId] = new List<int>();
		}
		// Indexes are appended as given, so a repeated index is kept twice.
		this.DroppedOutlaws[encounterId].Add(index);
	}
}
