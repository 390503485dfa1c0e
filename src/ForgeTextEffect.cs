using UnityEngine;

///<summary>
/// Adapter class for texts that render more than once in the same frame.
///<summary>
public class ForgeTextEffect : MonoBehaviour {

    [SerializeField] private bool _visible = true;

    public bool visible
    {
        get { return _visible; }
        set { 
            _visible = value;
            UpdateEffects();
        }
    }

    public void UpdateEffects()
    {
        // Shows or hides the renderer only; the object keeps updating.
        this.renderer.enabled = visible;
    }
}
