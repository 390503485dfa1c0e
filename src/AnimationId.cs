/*
 * Animation identifiers valued from 0 in declaration order, so RUN is 0 and SPECIAL_MOVE4 is 25;
 * inserting a member shifts the values of every member after it.
 */
using UnityEngine;


enum AnimationId
{
    RUN,
    RUN2,
    RUN3,
    JUMPING_UP,
    JUMPING_DOWN,
    TOUCHING_GROUND,
    DOUBLE_JUMPING_UP,
    DOUBLE_JUMPING_IDLE,
    DOUBLE_JUMPING_DOWN,
    DAMAGE_UP,
    DAMAGE_DOWN,
    HANGING,
    CLIMBING,
    STUNNING_IDLE,
    STUNNING_END,
    DEATH,
    SWINGING_START,
    SWINGING_IDLE,
    SWINGING_END,
    CLEAR1,
    CLEAR2,
    DEATH_LOOP,
    SPECIAL_MOVE1,
    SPECIAL_MOVE2,
    SPECIAL_MOVE3,
    SPECIAL_MOVE4
};
