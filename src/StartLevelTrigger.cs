/*
 * An Actor subtype that adds no fields or methods of its own.
 */
using UnityEngine;

public class StartLevelTrigger : Actor {
}
