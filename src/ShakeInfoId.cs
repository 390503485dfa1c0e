/// <summary>
/// Identifiers for five kinds of shake, such as DAMAGE and FRIDGE.
/// </summary>
public enum ShakeInfoId
{
    DAMAGE,
    BONEHEAD_SPECIAL_MOVE,
    INVINCIBILITY,
    ENEMY_HIT,
    FRIDGE
}
