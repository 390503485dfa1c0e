/// <summary>
/// The seven states of a lobster, from IDLE to PAUSED.
/// </summary>
enum LobsterState
{
    IDLE,
    ASTONISHED,
    CHARGE,
    RUNNING,
    DEAD,
    BOUNCED,
    PAUSED
}
