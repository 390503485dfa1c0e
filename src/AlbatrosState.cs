/// <summary>
/// AlbatrosState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum AlbatrosState
{
    IDLE,
    FLYING,
    DEAD,
    BOUNCED,
    PAUSED
}
