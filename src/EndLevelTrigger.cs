/*
 * Holds two inspector-assigned Transform references on an Actor and adds no behaviour.
 */
using UnityEngine;

public class EndLevelTrigger : Actor
{
	public Transform fridgeTriggerLocator; 
	public Transform fridgePlaceholder; 
}
