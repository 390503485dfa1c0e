/*
 * Holds an inspector-filled array of transforms for other scripts to read.
 */
using UnityEngine;

public class HangLocators : MonoBehaviour
{
    public Transform[] locators;

    public HangLocators()
    {
    }
}
