/*
 * The four phases of a button press: Unpressed, Down, Pressed, Up.
 */
namespace AppFSM
{
    public enum ButtonPhase
    {
        Unpressed,
        Down,
        Pressed,
        Up
    }
}
