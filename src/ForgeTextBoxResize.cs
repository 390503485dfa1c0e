using UnityEngine;

///<summary>
/// Adapter class for text that is outside a container (involves resizing)
///<summary>
[RequireComponent(typeof(CCText))]
[RequireComponent(typeof(ForgeTextBase))]
public class ForgeTextBoxResize : MonoBehaviour
{
    private float _startingScale = 1.0f;
    /// <summary>
    /// -1 marks "not measured yet"; Start or the first UpdateSize replaces it with the box width.
    /// </summary>
    private float _startingBoxWidth = -1f;
    private CCText _text = null;
    private bool shouldUpdate = true;

    //Finished initialization
    private void Start()
    {
        _startingScale = transform.localScale.x;
        _text = GetComponent<CCText>();
        _startingBoxWidth = _text.Width;
    }

    private void Update()
    {
        if (shouldUpdate)
        {
            UpdateSize();
            shouldUpdate = false;
        }
    }

    /// To be called by the ForgeTextBase class when a text update has occurred
    public void UpdateSize()
    {
        // UpdateSize can arrive from ForgeTextBase before this component's Start, so it starts
        // itself here.
        if (_text == null)
        {
            _startingScale = transform.localScale.x;
            _text = GetComponent<CCText>();
            _startingBoxWidth = _text.Width;
        }
        // Empty text has no vertices to measure, so the box and scale are left as they are.
        if (_text.Text.Length > 0)
        {
            //Remove limitation to text box and update the vertices array
            _text.Width = 100000f; //Arbitrary high value
            float minX = _text.vertices[0].x, maxX = _text.vertices[0].x;
            foreach (Vector3 pt in _text.vertices)
            {
                if (pt.x < minX)
                {
                    minX = pt.x;
                }
                if (pt.x > maxX)
                {
                    maxX = pt.x;
                }
            }

            //Calculate maximum width of the text
            float lineWidth = maxX - minX;

            //Calculate scale factor necessary to add this text into its box within a row
            float scaleFactor = lineWidth / _startingBoxWidth;

            //Update text box width
            if (scaleFactor < 1.0f)
            {
                // Text fits: restore the original box and the scale an earlier longer text shrank.
                _text.Width = _startingBoxWidth;
                transform.localScale = new Vector3(_startingScale, _startingScale, 1.0f);
                return;
            }
            else
            {
                //Box will expand in width. Here we shrink the object to accommodate the expansion.
                //Also, we add an extra 5% for margin
                _text.Width = 1.05f * lineWidth;
                transform.localScale = new Vector3(_startingScale / scaleFactor, _startingScale / scaleFactor, 1.0f);
            }
        }
    }
}
