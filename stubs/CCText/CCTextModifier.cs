// Stands in for the CCText text-mesh library's modifier base (CCTextModifier): a component on the
// text's object that recolours or moves the mesh after each layout.
using UnityEngine;

public abstract class CCTextModifier : MonoBehaviour
{
	public abstract void Modify(CCText text);
}
