/// <summary>
/// BarrierState values count from 0, so a default-initialized field holds IDLE.
/// </summary>
enum BarrierState
{
    IDLE,
    IMPACT,
    PAUSED
};
