/*
 * Opens each scene in the table in turn through App's load request, passing the scene data those
 * scenes need: the squad outlaw for EVOLUTION and FORGE, a machine type, and a mission id. For
 * each scene it waits until that scene is loaded and checks that its root is active and that no
 * recorded exception's stack trace names the root's class.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Every scene of the host's scene table opens, with the scene data its callers pass.
public class ScreenTests
{
	[Fact] public void EverySceneOfTheTableOpens() { Isolated.Run(typeof(ScreenTests), nameof(EveryScene)); }

	public static void EveryScene()
	{
		using (GameSession session = new GameSession())
		{
			// One squad outlaw is awarded so the scenes that take a user outlaw have one to open
			// with.
			session.StartInArea((state, user) => user.Squad.Add(state.AwardOutlaw(user, "outlaw_blaze").Id));
			UserOutlaw outlaw = new List<UserOutlaw>(AppModel.Instance._User.Outlaws.Values)[0];
			Dictionary<Scene, Dictionary<string, object>> scenes = new Dictionary<Scene, Dictionary<string, object>> {
				{ Scene.MANAGEMENT, null },
				{ Scene.SQUAD, null },
				{ Scene.OUTLAW, null },
				{ Scene.EVOLUTION, new Dictionary<string, object> { { "userOutlaw", outlaw } } },
				{ Scene.FORGE, new Dictionary<string, object> { { "userOutlaw", outlaw } } },
				{ Scene.LOTTERY, null },
				{ Scene.MACHINE, new Dictionary<string, object> { { "type", MachineType.BASIC } } },
				{ Scene.SHOP, null },
				{ Scene.MISC, null },
				{ Scene.SETTINGS, null },
				{ Scene.BATTLE, new Dictionary<string, object> { { "missionId", "m_1_1" }, { "externalLeader", null } } },
				{ Scene.AREA, null }
			};
			foreach (KeyValuePair<Scene, Dictionary<string, object>> scene in scenes)
			{
				App.Instance.TryLoadSceneRequestDispatch(scene.Key, scene.Value);
				session.RunUntil(() => Engine.LoadedScene == (int)scene.Key);
				session.Run(0.5f);
				MonoBehaviour root = (MonoBehaviour)Engine.LoadedSceneRoot;
				Assert.True(root.isActiveAndEnabled, scene.Key + " did not open");
				// A scene fails if any exception's trace has " RootClass." in it, that is, a frame
				// in a method of that scene's root type.
				Assert.DoesNotContain(Engine.Exceptions, e => e.StackTrace != null && e.StackTrace.Contains(" " + root.GetType().Name + "."));
			}
		}
	}
}
