/// <summary>
/// BulletState values count from 0, so a default-initialized field holds ON.
/// </summary>
public enum BulletState
{
    ON,
    OFF,
    PAUSED
}
