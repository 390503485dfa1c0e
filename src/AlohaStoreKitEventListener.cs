using UnityEngine;

/// <summary>
/// Empty component, present so a listener object of this type can be attached.
/// </summary>
public class AlohaStoreKitEventListener : MonoBehaviour {
}
