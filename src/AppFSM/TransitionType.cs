/*
 * Kinds of AppFSM transition: call, return and tail call.
 */
namespace AppFSM
{
    public enum TransitionType
    {
        CALL,
        RETURN,
        TAILCALL
    }
}
