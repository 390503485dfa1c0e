/// <summary>
/// CrabState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum CrabState
{
    IDLE,
    ATTACKING,
    RESTING,
    ASTONISHED,
    DEAD,
    BOUNCED,
    PAUSED
}
