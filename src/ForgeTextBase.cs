using UnityEngine;

///<summary>
/// Base class for CCText
/// This class is a generic handler for all text elements in the game. Whenever
/// possible you should use objects that inherit from this class to display text
/// on screen
///<summary>
public class ForgeTextBase : MonoBehaviour
{
    //By default the children in the hierarchy are updated automatically. This is useful for some tasks
    //but it is necessary to avoid it in some situations. Namely child classes that change the text based
    //on user input. This must be avoided because otherwise the update will reset the text to the original one
    //during the update but before user input is received.
    public bool _updateChildren = true;
    /// <summary>
    /// Set once Start has run, so the next Update repeats UpdateText one frame later.
    /// </summary>
    protected bool _isDirty = false;

    /// <summary>
    /// Cached lazily by the textString setter; stays null until text is first assigned through it.
    /// </summary>
    protected CCText _cctext = null;

    ///<summary>
    /// Accessor property for the updateChild flag
    ///<summary>
    public bool updateChildren
    {
        get
        {
            return _updateChildren;
        }
        set
        {
            _updateChildren = value;
            // Changing the flag re-runs the font and size update at once, not on the next frame.
            UpdateText();
        }
    }

    ///<summary>
    /// Accessor property for the text
    ///<summary>
    public string textString
    {
        set
        {
            //Obtain the CCText component if it hasnt already been done
            if (_cctext == null)
            {
                _cctext = GetComponent<CCText>();
                if (_cctext == null)
                {
                    // Only logs; the assignment below still runs and throws if the component is
                    // missing.
                    Utils.LogError("CCText not found on game object \"" + gameObject.name + "\"");
                }
            }
            // Every assignment reloads the localized font and material and re-fits the box.
            _cctext.Text = value;
            UpdateText();
        }
    }

    ///<summary>
    /// Returns the set aspect ratio
    ///<summary>
    protected float GetOriginalAspectRatio()
    {
        //Find a container (an element of the gui hierarchy with a ForgeGuiRoot component)
        for (Transform container = transform.parent; container != null; container = container.parent)
        {
            ForgeGuiRoot root = container.GetComponent<ForgeGuiRoot>();
            if (root != null)
            {
                // Width over height, e.g. 1024 / 768 gives about 1.333.
                return root.referenceWidth / root.referenceHeight;
            }
        }

        // No ForgeGuiRoot above this object, so the screen ratio is compared against a square
        // reference.
        return 1.0f;
    }

    ///<summary>
    /// Returns a reference to first ForgeGuiElement and first ForgeGuiBackground in the parents of the current element
    ///<summary>
    protected void GetParentGuiElements(ref ForgeGuiElement parentAdapt, ref ForgeGuiBackground parentBackgroundAdapt)
    {
        if (gameObject.transform.parent)
        {
            parentAdapt = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiElement>();
            parentBackgroundAdapt = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiBackground>();

            //If this element is also a ForgeTextBase, query recursively
            ForgeTextBase txtBase = gameObject.transform.parent.gameObject.GetComponent<ForgeTextBase>();
            if (txtBase)
            {
                // Stacked text objects defer to the nearest non-text ancestor; the recursive call
                // overwrites both refs with what that parent finds.
                txtBase.GetParentGuiElements(ref parentAdapt, ref parentBackgroundAdapt);
            }
        }
    }

    ///<summary>
    /// Adapt the text element to the screen resolution
    ///<summary>
    protected void adaptResolution()
    {
        //Get the reference aspect ratio
        float originalAspectRatio = GetOriginalAspectRatio();
        // Cast before dividing, otherwise integer division would round the ratio down.
        float currentAspectRatio = (float)Screen.width / Screen.height;

        float scaleFactorX = 1.0f; //Aspect ratio contraction / expansion
        float scaleFactorY = 1.0f;

        //The coordinate system perspective since the aspect ratio changes, not all points on the screen
        //are necessarily at their original coordinates. Points on the left are expanded (or contracted)
        //into the right of the screen. Points on the bottom are expanded (or contracted) into the top
        scaleFactorX = currentAspectRatio / originalAspectRatio;

        float localScaleFactorX = scaleFactorX;
        float localScaleFactorY = scaleFactorY;

        //First level of feedback connection: images attached to children of the current one
        //Parent game object's adaptSize property must be 1 (and if keepAspectRatio is 1, uniform scale is used)
        ForgeGuiElement parentAdapt = null;
        ForgeGuiBackground parentBackgroundAdapt = null;
        GetParentGuiElements(ref parentAdapt, ref parentBackgroundAdapt);

        Vector3 newPosition = this.transform.localPosition;
        // Order matters: a ForgeGuiElement parent wins over a ForgeGuiBackground parent when both
        // are present.
        if (parentAdapt == null && parentBackgroundAdapt == null)
        {
            //No parent element, adapt the position of the element
            newPosition.x *= localScaleFactorX;
        }
        else if (parentAdapt != null)
        {
            //New version
            //Merely crop the elements' position and size
            if (parentAdapt.adaptSize)
            {
                if (parentAdapt.keepAspectRatio)
                {
                    // Keeping the aspect ratio uses the smaller factor on both axes so the text
                    // never grows past its parent in either direction.
                    float newScaleFactor = (localScaleFactorX <= localScaleFactorY) ? localScaleFactorX : localScaleFactorY;
                    localScaleFactorX = newScaleFactor;
                    localScaleFactorY = newScaleFactor;
                }

                newPosition.x *= localScaleFactorX;
                newPosition.y *= localScaleFactorY;

                // Scale always takes the smaller of the raw factors, whatever keepAspectRatio
                // says, so glyphs are never stretched.
                float newScale = (scaleFactorX <= scaleFactorY) ? scaleFactorX : scaleFactorY;
                Vector3 newScaleVector = this.transform.localScale;
                newScaleVector.x *= newScale;
                newScaleVector.y *= newScale;
                this.transform.localScale = newScaleVector;
            }
        }
        else if (parentBackgroundAdapt != null)
        {
            // Position follows the background scale per axis; size only changes when a TextMesh is
            // present.
            Vector2 bgScale = parentBackgroundAdapt.GetBackgroundScale();
            newPosition.x *= bgScale.x;
            newPosition.y *= bgScale.y;

            TextMesh txt = this.gameObject.GetComponent<TextMesh>();
            if (txt != null)
            {
                float newScale = (bgScale.x <= bgScale.y) ? bgScale.x : bgScale.y;
                Vector3 newScaleVector = this.transform.localScale;
                newScaleVector.x *= newScale;
                newScaleVector.y *= newScale;
                this.transform.localScale = newScaleVector;
            }
        }

        //Write back the new transformed local position
        this.transform.localPosition = newPosition;
    }

    public virtual void Start()
    {
        // Runs once only; the scale is multiplied in place, so calling it again would compound the
        // change.
        adaptResolution();
        UpdateText();
        _isDirty = true;
    }

    public virtual void Update()
    {
        if (_isDirty)
        {
            //After a single frame, force a text update. Node text resetting results in invisible text when the
            //first update happens
            UpdateText();
            _isDirty = false;
        }
    }

    ///<summary>
    /// Update the text element font according to the current locale configuration
    ///<summary>
    protected void UpdateTextFont()
    {
        //Check localization and modify text
        CCText textContainer = GetComponent<CCText>();

        if (textContainer != null && Application.isPlaying)
        {
            string localizedFontPath = ForgeTextManager.GetLocalizedFontPath();

            // The font asset name is the localized path with "font" appended, so the path is
            // expected to end in a separator.
            CCFont localizedFont = (CCFont)Resources.Load(localizedFontPath + "font", typeof(CCFont));
            textContainer.Font = localizedFont;
            MeshRenderer meshRenderer = ((MeshRenderer)this.renderer);
            // The material is reloaded by its current name from the localized folder, so every
            // language folder needs a material with the same name.
            string materialName = meshRenderer.sharedMaterial.name;
            meshRenderer.sharedMaterial = (Material)Resources.Load(localizedFontPath + "materials/" + materialName, typeof(Material));
        }
    }

    ///<summamry>
    /// Update text box resizing component
    ///<summary>
    protected void UpdateTextSize()
    {
        ForgeTextBoxResize resizer = GetComponent<ForgeTextBoxResize>();

        // Skipped in edit mode so the resizer does not change scene values outside play.
        if (resizer != null && Application.isPlaying)
        {
            resizer.UpdateSize();
        }
    }

    ///<summary>
    /// Generic text updating method, called whenever the text changes
    ///<summary>
    public virtual void UpdateText()
    {
        UpdateTextFont();
        UpdateTextSize();
    }

    public void ForceUpdateChildren()
    {
    }
}
