/*
 * Keeps the current and previous scene in static fields and loads a scene by its enum index, after
 * handing any optional scene data to the app model.
 */
using UnityEngine;

public class SceneManager
{
	
	public static Scene currenScene		= Scene.UNDEFINED;
	public static Scene lastScene		= Scene.UNDEFINED;
	
	public static bool IsSceneEnabled(Scene scene)
	{
		SMScene sceneData = StaticModelUtils.GetSceneByIndex((int) scene);
		return !sceneData.disable;
	}
	
	public static void LoadScene(Scene scene, System.Object sceneData = null)
	{
		// The first load leaves lastScene as UNDEFINED, because there is no earlier scene to
		// record.
		if (currenScene != Scene.UNDEFINED) {
			lastScene = currenScene;
		}
		currenScene = scene;
		AppModel.Instance.SetSceneData(sceneData);
		Application.LoadLevel((int) scene);
	}
}
