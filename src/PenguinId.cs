/// <summary>
/// The order is the row order of the penguin animations in AlohaPlayer.initAnimations.
/// </summary>
public enum PenguinId
{
    BOSS,
    ATHLETE,
    ANNIE,
    BONEHEAD
}
