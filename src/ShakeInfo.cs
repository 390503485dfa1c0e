/*
 * Per-axis frequency and magnitude plus a duration for one shake, serializable for the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ShakeInfo
{
    public float shakeTime;
    public float horizontalShakeFrequency;
    public float verticalShakeFrequency;
    public float horizontalShakeMagnitude;
    public float verticalShakeMagnitude;
}
