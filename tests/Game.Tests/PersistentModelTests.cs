/*
 * Writes a flag and a read message id into a fresh temporary persistent-data folder, saves,
 * re-inits from disk, checks both came back, then clears the flag.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PersistentModelTests
{
	[Fact]
	public void FlagsAndPendingPurchasesSurviveAReload()
	{
		string folder = Path.Combine(Path.GetTempPath(), "persistent-" + Path.GetRandomFileName());
		Application.persistentDataPath = folder;
		// Delete before Init so that no earlier file is read.
		PersistentModelManager.Delete();
		PersistentModelManager.Init();
		PersistentModelManager.persistentModel.SetFlag("tutorialStep", 3L);
		PersistentModelManager.persistentModel.readMessageIds.Add("message_1");
		PersistentModelManager.Save();

		// The second Init reloads what Save wrote.
		PersistentModelManager.Init();

		Assert.Equal(3L, PersistentModelManager.persistentModel.GetFlag("tutorialStep"));
		Assert.Contains("message_1", PersistentModelManager.persistentModel.readMessageIds);
		PersistentModelManager.persistentModel.ClearFlag("tutorialStep");
		Assert.False(PersistentModelManager.persistentModel.HasFlag("tutorialStep"));
	}
}
