/// <summary>
/// BodyguardState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum BodyguardState
{
    IDLE,
    TRIGGERED,
    JUMPING,
    FALLING,
    DISABLED,
    PAUSED
}
