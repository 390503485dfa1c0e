/*
 * Shows the integer targetValue as the text of the CCText on the same object, starting from the
 * player's points at Start.
 */
using UnityEngine;
using System;

public class InGamePointDisplay : MonoBehaviour {

    private int _targetValue = 0;

    public int targetValue
    {
        get
        {
            return _targetValue;
        }
        set
        {
            // Assigning the same value again skips the CCText write.
            if (_targetValue != value)
            {
                _targetValue = value;
                this.GetComponent<CCText>().Text = Convert.ToString(_targetValue);
            }
        }
    }



    // Use this for initialization
	void Start () {
        targetValue = LevelFSM.player.GetNumPoints();
	}
	
	// Update is called once per frame
	void Update () {

	}
}
