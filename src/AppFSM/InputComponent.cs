/*
 * Defines the input events that states are offered through OnConsumeInput: an empty InputEvent
 * base and touch, back and button subclasses, which receivers tell apart by runtime type. Each
 * subclass constructor fills its fields with neutral defaults for the sender to overwrite.
 */
using System;
using UnityEngine;

namespace AppFSM
{
    public class InputEvent
    {
        public InputEvent()
        {
        }
    }

    public class TouchEvent : InputEvent
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
        public int touchCountThisFrame;

        public TouchEvent() : base()
        {
            this.fingerId = 0;
            this.position = Vector2.zero;
            this.deltaPosition = Vector2.zero;
            this.deltaTime = 0;
            this.tapCount = 0;
            // A new event reads as Canceled, not as an active touch, until its phase is set.
            this.phase = TouchPhase.Canceled;
            this.touchCountThisFrame = 0;
        }

        /// <summary>
        /// Only fingerId, position, deltaPosition and phase appear in the text.
        /// </summary>
        public override String ToString()
        {
            return "touch[fingerId: " + fingerId + ", position: " + position +
                ", deltaPosition: " + deltaPosition + ", phase: " + phase + "]";
        }
    }

    public class BackEvent : InputEvent
    {
        public BackEvent()
        {
        }
    }

    public class ButtonEvent : InputEvent
    {
        public ButtonId id;
        public ButtonPhase phase;

        public ButtonEvent() : base()
        {
            this.id = ButtonId.Unknown;
            this.phase = ButtonPhase.Unpressed;
        }
    }
}
