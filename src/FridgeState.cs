/// <summary>
/// FridgeState values count from 0, so a default-initialized field holds FALLING.
/// </summary>
enum FridgeState
{
    FALLING,
    STAYING,
    PAUSED
}
