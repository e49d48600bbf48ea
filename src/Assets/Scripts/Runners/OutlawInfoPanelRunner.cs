/*
 * Test runner that, once the base Runner has loaded data, installs a fixed test user and opens the
 * outlaw info panel. The user owns three outlaw entries and has an empty squad. The panel is
 * filled with a UserOutlaw built from the static model entry "aki".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using Dustland;

public class OutlawInfoPanelRunner : Dustland.Runner
{
    [SerializeField] private OutlawInfoPanel outlawInfoPanel;

    public override void Run()
    {
		outlawInfoPanel.gameObject.SetActive(true);

		User user = new User();
		// The dictionary uses the same keys User.Parse reads from live data, so the panel sees a
		// fully formed user.
		user.Parse(new Dictionary<string, object>
				{
					{ "level", 2 },
					{ "xp", 575 },
					{ "oil", 100 },
					{ "cobalt", 0 },
					{ "_squad", new List<object>() },
					{ "_outlaws", new List<object>()
		{
			new Dictionary<string, object>
			{
				{ "_outlaw", "mutationmaterial_statue_mutation1_fire" },
				{ "_id", "1" },

				{ "level", 1 }
			},
			new Dictionary<string, object>
			{
				{ "_outlaw", "mutogel_flask" },
				{ "_id", "2" },
				{"level", 1 }
			},
			new Dictionary<string, object>
			{
				{ "_outlaw", "mutationmaterial_root_fire" },
				{ "_id", "3" },
				{ "level", 1 }
			}
		} }
		});

		// Set before the panel Init so that anything reading AppModel.Instance._User finds this
		// test user.
		AppModel.Instance.SetUser(user);

		LogUtils.Log(MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name, Color.green, LogUtils.Categories.GENERAL);

        SMOutlaw outlaw = AppModel.Instance.GetStaticModelObject<SMOutlaw>("aki");
		UserOutlaw userOutlaw = new UserOutlaw("aki", outlaw, 0, 15, 1);

		outlawInfoPanel.Init(userOutlaw, false);
    }
}
