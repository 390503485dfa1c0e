/*
 * Starting AlohaFSM on a bare object builds the app's shared services and, within three steps,
 * plays the logo movie and asks for the splash scene.
 */
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
	[Fact]
	public void S1_StartingTheAppBuildsItsServicesAndAsksForTheSplash()
	{
		GameObject app = new GameObject("AlohaFSM");
		app.AddComponent<AlohaFSM>();
		EngineHost.Step(3);

		// AlohaFSM registers itself as appFSM. The rest of the test checks the state, audio,
		// camera, ad and animation services that it spawns.
		Assert.Same(app.GetComponent<AlohaFSM>(), AlohaFSM.appFSM);
		Assert.Equal(new[] { "Antarctic", "Jungle", "Desert" }, System.Array.ConvertAll(AlohaFSM.gameState.worlds, w => w.name));
		Assert.Equal(20, AlohaFSM.gameState.GetAchievements().Length);
		Assert.NotNull(AlohaFSM.musicHandler);
		Assert.Equal(5, AlohaFSM.audioHub.GetComponents<AudioSource>().Length);
		Assert.Same(AlohaFSM.gameCamera.camera, Camera.mainCamera);
		// The camera's block destroyer exists but is left inactive.
		Assert.False(AlohaFSM.gameCamera.blockDestroyer.gameObject.activeSelf);
		Assert.NotNull(AlohaFSM.advRevMob);
		Assert.NotNull(AlohaFSM.advChartBoost);
		Assert.NotNull(ForgeAnimationManager.GetAnimation("splash_button_blink"));
		Assert.Contains(EngineHost.Log, l => l.Contains("logo_animation.mp4"));
		Assert.Contains(EngineHost.Log, l => l.Contains("'GuiSplash'"));
	}
}
