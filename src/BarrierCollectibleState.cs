/*
 * Barrier collectible states valued from 0, so the default value is IDLE.
 */
using UnityEngine;


public enum BarrierCollectibleState
{
    IDLE,
    FADING_OUT,
    PAUSED
}
