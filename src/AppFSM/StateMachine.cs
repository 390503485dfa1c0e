/*
 * Implements a hierarchical stack machine in which a StateGroup keeps its child states by name and
 * runs the ones pushed on its stack. Changes are not applied at once: callers queue Transition
 * records with AddTransition, and DoTransitions applies them after recursing into stacked child
 * groups. An entered group queues a call into its first added state, and once its stack empties it
 * queues a return from itself into its parent, so nested groups start and finish through the same
 * queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppFSM
{
	/// <summary>
	/// Base state with no-op hooks; a group calls OnEntry and then, if ready, OnInit when pushing
	/// it, OnExit when popping it, and skips OnUpdate while IsReady is false.
	/// </summary>
	public class State
	{
		protected String name;
        protected StateGroup parent;
        protected Boolean isReady;

		public State(String n)
		{
			name = n;
            parent = null;
            isReady = true;
		}

        public void SetParent(StateGroup p)
        {
            parent = p;
        }

        public String GetName()
        {
            return name;
        }

        public Boolean IsReady()
        {
            return isReady;
        }

		public virtual void OnEntry()
		{
		}

        public virtual void OnInit()
        {
        }

		public virtual void OnExit()
		{
		}

        public virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Returning true tells the enclosing group the event was handled, so states below it never
        /// see it.
        /// </summary>
        public virtual Boolean OnConsumeInput(InputEvent e)
        {
            return false;
        }
	}

    public class StateGroup : State
    {
        /// <summary>
        /// The top of the stack is the foreground state; enumeration runs from top to bottom.
        /// </summary>
        private Stack<State> statesStack;
        private Dictionary<String, State> statesDict;
        private List<Transition> transitionsList;
        /// <summary>
        /// CALL into the first state added; its target stays null for a group with no states.
        /// </summary>
        private Transition initialTransition;
        /// <summary>
        /// RETURN from this group's own name, posted to the parent so the parent pops this group.
        /// </summary>
        private Transition finalTransition;

        public StateGroup(String n) : base(n)
        {
            statesStack = new Stack<State>();
            statesDict = new Dictionary<String, State>();
            transitionsList = new List<Transition>();
            initialTransition = new Transition(name, null, TransitionType.CALL);
            finalTransition = new Transition(name, null, TransitionType.RETURN);
        }

        public void AddTransition(Transition transition)
        {
            transitionsList.Add(transition);
        }

        public void DoTransitions()
        {
            // Children go first so that a child group which empties posts its finalTransition into
            // this list before the snapshot below, and is popped in this same pass.
            foreach (State state in statesStack)
            {
                if (state is StateGroup)
                {
                    ((StateGroup)state).DoTransitions();
                }
            }
            // Snapshotting and clearing first means transitions queued while these run, such as a
            // newly entered group's initial call, wait for the next pass.
            Transition[] transitions = transitionsList.ToArray();
            transitionsList.Clear();

            for (int i = 0; i < transitions.Length; i++)
            {
                switch (transitions[i].type)
                {
                    case TransitionType.CALL:
                        // CALL uses only 'to', RETURN only 'from', TAILCALL both; an unknown name
                        // throws KeyNotFoundException.
                        DoCall(statesDict[transitions[i].to]);
                        break;
                    case TransitionType.RETURN:
                        DoReturn(statesDict[transitions[i].from]);
                        break;
                    case TransitionType.TAILCALL:
                        DoTailCall(statesDict[transitions[i].from], statesDict[transitions[i].to]);
                        break;
                }
            }
            if (statesStack.Count == 0 && parent != null)
            {
                parent.AddTransition(finalTransition);
            }
        }

        public bool IsForeground(State state)
        {
            // Stack.Peek throws InvalidOperationException on an empty stack, so this and
            // GetForegroundName need at least one pushed state.
            if (statesStack.Peek() == state)
            {
                return true;
            }
            return false;
        }

        public String GetForegroundName()
        {
            State state = statesStack.Peek();
            if (state != null) {
                return state.GetName();
            }
            return null;
        }

        public Boolean IsActive(String stateName)
        {
            // Searches the whole stack and nested groups' stacks, not only the foreground.
            foreach (State state in statesStack)
            {
                if (state.GetName() == stateName)
                {
                    return true;
                }
                else if ((state is StateGroup) && ((StateGroup)state).IsActive(stateName))
                {
                    return true;
                }
            }
            return false;
        }

        public StateGroup GetParent()
        {
            return parent;
        }

        public void AddState(State state)
        {
            // The first state added becomes the entry point; Dictionary.Add throws
            // ArgumentException on a repeated name.
            if (statesDict.Count == 0)
            {
                initialTransition.to = state.GetName();
            }
            statesDict.Add(state.GetName(), state);
            state.SetParent(this);
        }

        public Boolean IsStackEmpty()
        {
            return statesStack.Count == 0;
        }

        public Int32 GetStatesCount()
        {
            return statesDict.Count;
        }

        public override void OnEntry()
        {
            base.OnEntry();
            if (initialTransition.to != null)
            {
                AddTransition(initialTransition);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Exits every stacked state, top first, and drops pending transitions so nothing
            // queued before the exit runs after re-entry.
            foreach (State state in statesStack)
            {
                state.OnExit();
            }
            statesStack.Clear();
            transitionsList.Clear();
        }

        public override void OnUpdate()
        {
            // All stacked states update, not only the top one.
            foreach (State state in statesStack)
            {
                if (state.IsReady())
                {
                    state.OnUpdate();
                }
            }
        }

        public override bool OnConsumeInput(InputEvent e)
        {
            foreach (State state in statesStack)
            {
                if (state.OnConsumeInput(e))
                {
                    return true;
                }
            }
            return false;
        }

        protected void PrintStack()
        {
        }

        private void DoCall(State state)
        {
            statesStack.Push(state);
            state.OnEntry();
            if (state.IsReady())
            {
                state.OnInit();
            }
        }

        /// <summary>
        /// Pops and exits states until the named one is popped; on an empty stack it logs and
        /// returns.
        /// </summary>
        private void DoReturn(State state)
        {
            State poped;
            do
            {
                if (statesStack.Count == 0)
                {
                    Utils.LogError("Error: state stack is empty");
                    return;
                }
                poped = statesStack.Pop();
                poped.OnExit();
            } while (poped != state);
        }

        private void DoTailCall(State from, State to)
        {
            DoReturn(from);
            DoCall(to);
        }
    }

    public class Transition
    {
        public String from;
        public String to;
        public TransitionType type;

        public Transition(String from, String to, TransitionType type)
        {
            this.from = from;
            this.to = to;
            this.type = type;
        }

        public override String ToString()
        {
            return "transition[from: '" + from + "', to: '" + to + "', type: " + type + "]";
        }
    }
}
