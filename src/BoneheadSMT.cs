/*
 * Adds to SpecialMoveTrigger a column collider that disableColumn switches off.
 */
using UnityEngine;

public class BoneheadSMT : SpecialMoveTrigger {

	public Transform column;
	private Collider columnCollider;
	
	void Start () {
        base.Start();
		this.columnCollider = this.column.GetComponent<Collider>();
	}
	
	void Update () {
	}

	public void disableColumn() {
		this.columnCollider.enabled = false;
	}

}
