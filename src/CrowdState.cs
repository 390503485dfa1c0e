/// <summary>
/// CrowdState values count from 0, so a default-initialized field holds INTRO_MOVING.
/// </summary>
enum CrowdState
{
    INTRO_MOVING,
    MOVING,
    GROWING,
    TURBO_MOVING,
    STAYING,
    DEAD,
    PAUSED
};
