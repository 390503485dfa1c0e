/*
 * Holds the two bodyguards linked to this special move trigger, passes trigger and disable to
 * both, and exposes the x position of a threshold transform.
 */
using UnityEngine;

public class BossSMT : SpecialMoveTrigger {

	public Transform bodyguard1;
	public Transform bodyguard2;
	public Transform bodyguardsTriggerThreshold;
	private Bodyguard bg1;
	private Bodyguard bg2;
	
	void Start () {
        base.Start();
		this.bg1 = this.bodyguard1.GetComponent<Bodyguard>();
		this.bg2 = this.bodyguard2.GetComponent<Bodyguard>();
	}
	
	void Update () {
	}

	public void triggerBodyguards() {
		this.bg1.trigger();
		this.bg2.trigger();
	}

	public void disableBodyguards() {
		this.bg1.disable();
		this.bg2.disable();
	}

	public float getBodyguardsTriggerTreshold() {
		return this.bodyguardsTriggerThreshold.position.x;
	}
}
