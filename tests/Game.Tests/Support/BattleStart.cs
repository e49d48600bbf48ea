using System.Collections.Generic;
using GameServerStub;
using UnityEngine;

/// <summary>
/// A user with the tutorial done and a squad of the given outlaws, started to the AREA scene; then a mission started
/// as the area map asks for it (App calls battle/mission/start and loads BATTLE), or, for set drops, loaded into the
/// BATTLE scene with the scene data App gives it from a start reply composed from the static model (every enemy of each
/// encounter's drop pool, the given outlaw drops, oil and cobalt from the first enemy) that the server keeps as the
/// user's started mission. Grid drags as a pointer makes them.
/// </summary>
public static class BattleStart
{
	/// <summary>
	/// Each squad outlaw is awarded on the server first, so Squad holds the ids of outlaws the user
	/// owns.
	/// </summary>
	public static UserState NewUser(GameSession session, params string[] squad)
	{
		UserState user = session.Server.State.CreateUser();
		user.NameSelected = true;
		user.StarterSelected = true;
		user.TutorialComplete = true;
		foreach (string outlawId in squad)
		{
			user.Squad.Add(session.Server.State.AwardOutlaw(user, outlawId).Id);
		}
		return user;
	}

	public static void StartToArea(GameSession session, UserState user)
	{
		PlayerPrefs.SetString("privateId", user.PrivateId);
		session.Start();
		session.RunUntil(() => Engine.LoadedScene == (int)Scene.AREA);
	}

	public static Battle StartMission(GameSession session, string missionId)
	{
		bool ready = false;
		// The listener is added before the dispatch so a ready event raised during the load is not
		// missed.
		EventManager.AddListener("AppEvent.BATTLE_SCENE_READY", (source, data) => ready = true);
		App.Instance.TryLoadSceneRequestDispatch(Scene.BATTLE, new Dictionary<string, object> { { "missionId", missionId }, { "externalLeader", null } });
		session.RunUntil(() => ready);
		return Battle.Instance;
	}

	public static Battle LoadMission(GameSession session, UserState user, string missionId, params int[] outlawDrops)
	{
		AppModel appModel = AppModel.Instance;
		List<object> encounters = new List<object>();
		foreach (SMEncounter encounter in appModel.GetStaticModelObject<SMMission>(missionId)._encounters)
		{
			List<object> outlaws = new List<object>();
			// Every drop-pool outlaw whose pool is the encounter's; an encounter whose pool has
			// none gets an empty list.
			foreach (SMDropPoolOutlaw dropPoolOutlaw in appModel.GetStaticModel<SMDropPoolOutlaw>().Values)
			{
				if (dropPoolOutlaw._dropPool == encounter._dropPool)
				{
					outlaws.Add(dropPoolOutlaw.Id);
				}
			}
			encounters.Add(new Dictionary<string, object>
			{
				{ "encounter", encounter.Id },
				{ "outlaws", outlaws },
				{ "outlawDrops", new List<object>(System.Array.ConvertAll(outlawDrops, index => (object)index)) },
				{ "oilDrop", 0 },
				{ "cobaltDrop", 0 }
			});
		}
		Dictionary<string, object> reply = new Dictionary<string, object> { { "mission", missionId }, { "seed", 7 }, { "encounters", encounters } };
		// The state is locked while the started mission is set, as other code changing it under
		// the running server does.
		lock (session.Server.State)
		{
			user.StartedMission = reply;
		}
		Mission mission = new Mission(reply);
		bool ready = false;
		EventManager.AddListener("AppEvent.BATTLE_SCENE_READY", (source, data) => ready = true);
		// Loaded straight into BATTLE with a Mission built from the reply, without
		// battle/mission/start; the server holds the same reply as the started mission.
		SceneManager.LoadScene(Scene.BATTLE, new Dictionary<string, object> { { "mission", mission }, { "externalLeader", null } });
		session.RunUntil(() => ready);
		return Battle.Instance;
	}

	/// A drag path (column, row pairs, one cell a step, at most four steps) after which the grid holds at least matchCount
	/// matches, one of them of the given elements when any are given.
	public static List<int> FindDrag(Grid grid, int matchCount, params string[] elementIds)
	{
		// Start cells are tried column by column; the first path found is returned, and null when
		// no start cell gives one.
		for (int column = 0; column < Grid.COLUMNS; column++)
		{
			for (int row = 0; row < Grid.ROWS; row++)
			{
				// A path is flat: column, row, column, row, ... one pair per cell.
				List<int> path = new List<int> { column, row };
				// A bomb is never a start cell.
				if (grid.GetItem(column, row)._Type != GridItemType.BOMB && Extend(grid, path, matchCount, elementIds))
				{
					return path;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The four orthogonal neighbours; their order decides which path is found first.
	/// </summary>
	private static readonly int[][] Steps = { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } };

	private static bool Extend(Grid grid, List<int> path, int matchCount, string[] elementIds)
	{
		int column = path[path.Count - 2];
		int row = path[path.Count - 1];
		foreach (int[] step in Steps)
		{
			int nextColumn = column + step[0];
			int nextRow = row + step[1];
			if (!grid.CheckCoordsInside(nextColumn, nextRow))
			{
				continue;
			}
			// Each swap is undone before returning in every branch, so the grid ends as it was
			// given.
			grid.SwitchItems(column, row, nextColumn, nextRow);
			path.Add(nextColumn);
			path.Add(nextRow);
			// Recursion stops once Count reaches 10: the start pair plus four steps, e.g. 2 + 4 ×
			// 2 = 10.
			bool found = IsWanted(grid.GetMatches(), matchCount, elementIds) || (path.Count < 10 && Extend(grid, path, matchCount, elementIds));
			grid.SwitchItems(column, row, nextColumn, nextRow);
			if (found)
			{
				return true;
			}
			// Drop this step's pair before trying the next neighbour.
			path.RemoveRange(path.Count - 2, 2);
		}
		return false;
	}

	private static bool IsWanted(List<Match> matches, int matchCount, string[] elementIds)
	{
		// With no element ids given, any matches reaching matchCount will do.
		return matches.Count >= matchCount && (elementIds.Length == 0 || matches.Exists(match => match.IsElementType && System.Array.IndexOf(elementIds, match.Element.Id) >= 0));
	}

	/// Drags the grid item at the path's first cell along the path with the host's pointer lines: down on the item, one cell a few frames, up.
	public static void Drag(GameSession session, GridView gridView, List<int> path)
	{
		GameHost.RunLine("@down " + PointAt(gridView, path[0], path[1]));
		for (int i = 2; i < path.Count; i += 2)
		{
			// Two frames between moves, so each cell is reached in a frame of its own.
			session.Run(GameSession.Frame * 2);
			GameHost.RunLine("@move " + PointAt(gridView, path[i], path[i + 1]));
		}
		session.Run(GameSession.Frame * 2);
		GameHost.RunLine("@up");
	}

	/// The screen position "X Y" of the grid's cell.
	private static string PointAt(GridView gridView, int column, int row)
	{
		// Grid coordinates to the container's local space, to world space, to screen through the
		// background camera.
		Vector3 position = gridView.backgroundCamera.WorldToScreenPoint(gridView.gridItemContainer.TransformPoint(gridView.GetItemPositionFromGridCoords(column, row)));
		// Invariant culture so the numbers use a dot whatever the machine's culture is.
		return position.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + position.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
