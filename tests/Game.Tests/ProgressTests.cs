/*
 * Checks that saved progress comes back after a restart on the same prefs, that hand-edited
 * entries read as their defaults, and that achievements unlock only once while their pop-ups wait
 * out a pause.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProgressTests : EngineTest
{
	static GameState LoadGameState()
	{
		// Each run spawns a fresh GameState from the resource and stores it in AlohaFSM.gameState,
		// so the state read after a restart is rebuilt from the saved prefs.
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("Common/App/GameState"));
		AlohaFSM.gameState = go.GetComponent<GameState>();
		return AlohaFSM.gameState;
	}

	[Fact]
	public void S2_ProgressSurvivesARestartAndAHandEditedValueReadsAsItsDefault()
	{
		GameState state = LoadGameState();
		state.GetLevel("Antarctic_02").BestScore = 1234;
		state.GetLevel("Antarctic_03").Unlocked = true;
		state.shop.JungleAndDesert = true;
		state.shop.Revive = 4;
		EngineHost.Shutdown();
		Restart(keepPrefs: true);

		state = LoadGameState();
		Assert.Equal(1234, state.GetLevel("Antarctic_02").BestScore);
		Assert.True(state.GetLevel("Antarctic_03").Unlocked);
		Assert.True(state.shop.JungleAndDesert);
		// Desert is never unlocked directly here, so this checks that it follows from the saved
		// shop flag.
		Assert.False(state.GetWorld("Desert").Locked);
		Assert.Equal(4, state.shop.Revive);

		EngineHost.Shutdown();
		// The file is rewritten between Shutdown and Restart, so the next run reads the edited
		// text. Both patterns must match the stored text exactly, because Replace leaves text it
		// doesn't find unchanged and the test would then fail.
		File.WriteAllText("PlayerPrefs.txt", File.ReadAllText("PlayerPrefs.txt").Replace("Shop.Revive\ts\t4:", "Shop.Revive\ts\t99:").Replace("Antarctic_02.bestScore\ts\t1234:", "Antarctic_02.bestScore\ts\t9999:"));
		Restart(keepPrefs: true);

		state = LoadGameState();
		// The edited entries fall back to Revive 1 and best score 0, while the untouched shop flag
		// still reads true.
		Assert.Equal(1, state.shop.Revive);
		Assert.Equal(0, state.GetLevel("Antarctic_02").BestScore);
		Assert.True(state.shop.JungleAndDesert);
	}

	[Fact]
	public void S7_AnAchievementUnlocksOnceAndItsPopUpWaitsWhilePaused()
	{
		GameState state = LoadGameState();
		Object.Instantiate(Resources.Load("Common/Actors/GameCamera"));
		AchievementNotifier notifier = Camera.mainCamera.GetComponent<AchievementNotifier>();
		notifier.Pause();
		state.UnlockAchievement(AchievementId.GOODBYE_TARZAN);
		// Unlocking the same id a second time must not queue a second pop-up.
		state.UnlockAchievement(AchievementId.GOODBYE_TARZAN);
		state.UnlockAchievement(AchievementId.WARM_UP);
		EngineHost.Step(600);
		Assert.True(state.GetAchievement(AchievementId.GOODBYE_TARZAN).Unlocked);
		Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Achievement unlocked"));

		notifier.Resume();
		EngineHost.Step(2);
		Assert.Single(EngineHost.Log, l => l.Contains("Achievement unlocked"));
		EngineHost.Step(600);
		// Each title is the text after the last ": " of its log line. The titles must arrive in
		// unlock order, and the duplicate must not appear.
		Assert.Equal(new[] { "Goodbye Tarzan", "Warm Up" }, EngineHost.Log.FindAll(l => l.Contains("Achievement unlocked")).ConvertAll(l => l.Substring(l.LastIndexOf(": ") + 2)));
	}
}
