/*
 * Collectible states valued from 0, so an unassigned AnimatedCollectibleState field reads IDLE.
 */
using UnityEngine;


public enum AnimatedCollectibleState
{
    IDLE,
    MOVING,
    DISABLED,
    PAUSED
}
