/// <summary>
/// CobraState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum CobraState
{
    IDLE,
    ATTACKING,
    RESTING,
    ASTONISHED,
    DEAD,
    BOUNCED,
    PAUSED
}
