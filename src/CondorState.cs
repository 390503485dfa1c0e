/*
 * Condor states valued from 0, so the default CondorState value is IDLE.
 */
using UnityEngine;

enum CondorState
{
    IDLE,
    FLYING,
    ATTACKING,
    DEAD,
    BOUNCED,
    PAUSED
}
