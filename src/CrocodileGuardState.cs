/// <summary>
/// CrocodileGuardState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum CrocodileGuardState
{
    IDLE,
    RUNNING,
    ASTONISHED,
    DEAD,
    BOUNCED,
    PAUSED
}
