/*
 * Checks that a GuiSceneState in TestFsm loads its registered scene over two Steps, finds the root
 * by name and, in REPLACE mode, destroys older objects but not the FSM's.
 */
using AppFSM;
using UnityEngine;
using Xunit;

public class EngineJoinTests : EngineTest
{
	[Fact]
	public void GuiSceneStateLoadsItsSceneAndFindsTheRoot()
	{
		EngineHost.RegisterScene("GuiTest", () => new GameObject("GuiTestRoot"));
		GameObject stale = new GameObject("OldSceneObject");
		AppFsmTests.TestFsm fsm = new GameObject("App").AddComponent<AppFsmTests.TestFsm>();
		EngineHost.Step();
		// Declared null first because the wrapper's init callback closes over state, which can
		// only be built from the wrapper.
		GuiSceneState state = null;
		GuiSceneWrapper wrapper = new GuiSceneWrapper("GuiTest", "GuiTestRoot", () => state.OnInit(), GuiSceneWrapper.LoadMode.REPLACE);
		state = new GuiSceneState("Gui", wrapper);
		fsm.Add(state);
		EngineHost.Step();
		Assert.False(state.IsReady());
		EngineHost.Step();
		Assert.True(state.IsReady());
		Assert.Equal("GuiTestRoot", wrapper.GetSceneRoot().name);
		Assert.True(stale == null);
		Assert.True(fsm != null);
	}
}
