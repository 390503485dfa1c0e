/// <summary>
/// Two enums: BladesFSMState for the state machine, BladesState for blade position.
/// </summary>
public enum BladesFSMState
{
    IDLE,
    WAITING,
    PAUSED
}

public enum BladesState
{
    UP,
    DOWN
}
