/*
 * Checks the AppFSM stack rules with recording states: each Rec appends its enter, exit and input
 * lines to one shared log, and TestFsm advances the machine only from its per-frame Update. Every
 * transition added therefore needs one EngineHost.Step to take effect, and the log order shows
 * which states were entered and left.
 */
using System.Collections.Generic;
using AppFSM;
using UnityEngine;
using Xunit;

public class AppFsmTests : EngineTest
{
	public class TestFsm : AppFSMBase
	{
		public bool stopped;
		public void Add(State s) { AddState(s); }
		/// <summary>
		/// The engine calls this private Update every frame; it is the only place UpdateFSM runs.
		/// </summary>
		void Update() { UpdateFSM(); }
		protected override void OnFSMStop() { stopped = true; }
	}

	class Rec : State
	{
		readonly List<string> log;
		public Rec(string n, List<string> log) : base(n) { this.log = log; }
		public override void OnEntry() { log.Add("enter " + name); }
		public override void OnExit() { log.Add("exit " + name); }
		public override bool OnConsumeInput(InputEvent e) { log.Add("input " + name); return true; }
	}

	readonly List<string> log = new List<string>();
	TestFsm fsm;
	StateGroup group;

	// The FSM object runs a group holding A, B and C; A is on the stack once the group has entered.
	void StartFsm()
	{
		fsm = new GameObject("App").AddComponent<TestFsm>();
		EngineHost.Step();
		group = new StateGroup("Menu");
		foreach (string n in new[] { "A", "B", "C" })
			group.AddState(new Rec(n, log));
		fsm.Add(group);
		// Two Steps are needed after adding the group for it to be entered and put A on the stack.
		EngineHost.Step(2);
	}

	[Fact]
	public void Fsm_CallPushesAndTailCallReplacesTheTop()
	{
		StartFsm();
		group.AddTransition(new Transition("A", "B", TransitionType.CALL));
		EngineHost.Step();
		Assert.Equal("B", group.GetForegroundName());
		group.AddTransition(new Transition("B", "C", TransitionType.TAILCALL));
		EngineHost.Step();
		// TAILCALL exits B before entering C, and A underneath gets no exit or re-entry, so A
		// stays active while B does not.
		Assert.Equal(new[] { "enter A", "enter B", "exit B", "enter C" }, log);
		Assert.True(group.IsActive("A"));
		Assert.False(group.IsActive("B"));
	}

	[Fact]
	public void Fsm_ReturnPopsDownToTheStateAndTheEmptyGroupIsPopped()
	{
		StartFsm();
		group.AddTransition(new Transition("A", "B", TransitionType.CALL));
		EngineHost.Step();
		// RETURN to A pops B and then exits A as well; with nothing left the group is popped and
		// OnFSMStop sets stopped.
		group.AddTransition(new Transition("A", null, TransitionType.RETURN));
		EngineHost.Step();
		Assert.Equal(new[] { "enter A", "enter B", "exit B", "exit A" }, log);
		Assert.True(fsm.stopped);
	}

	[Fact]
	public void Fsm_InputReachesOnlyTheTopState()
	{
		StartFsm();
		group.AddTransition(new Transition("A", "B", TransitionType.CALL));
		EngineHost.Step();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step();
		Assert.Contains("input B", log);
		Assert.DoesNotContain("input A", log);
	}
}
