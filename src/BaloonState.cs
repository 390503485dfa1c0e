/// <summary>
/// BaloonState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum BaloonState
{
    IDLE,
    ALERT,
    PERFECT,
    MONEY,
    PAUSED
}
