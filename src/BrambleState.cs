/// <summary>
/// BrambleState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum BrambleState
{
    IDLE,
    BOUNCED,
    PAUSED
}
