/*
 * Names of AppFSM buttons, holding the single value Unknown.
 */
namespace AppFSM
{
    public enum ButtonId
    {
        Unknown
    }
}
