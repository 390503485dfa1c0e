// Stands in for the CCText text-mesh library's font asset (CCFont). The font art is not here:
// every font is blank, giving each character the same advance and each line the same height.
using UnityEngine;

public class CCFont : Object
{
	public const float BlankAdvance = 0.5f;
	public const float BlankLineHeight = 1f;
}
