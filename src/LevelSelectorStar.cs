using UnityEngine;

/// <summary>
/// Verà collegato al comportamento di ogni singola stella e farà in modo di rivelare una delle due immagini a seconda
/// dello stato delle stelle trovate.
/// </summary>
public class LevelSelectorStar : MonoBehaviour
{
    /// <summary>
    /// Toggles between found and not-found star images.
    /// </summary>
    protected Transform myTransform;
    protected GameObject foundStarImage;
    protected GameObject notFoundStarImage;

	/// <summary>
	/// Children are fetched in Start, so SetFound or SetNotFound before it runs throws.
	/// </summary>
	void Start ()
    {
        myTransform = transform;
        foundStarImage = myTransform.FindChild("FoundStar").gameObject;
        notFoundStarImage = myTransform.FindChild("NotFoundStar").gameObject;
    }

    public void SetFound()
    {
        notFoundStarImage.SetActive(false);
        foundStarImage.SetActive(true);
    }

    public void SetNotFound()
    {
        foundStarImage.SetActive(false);
        notFoundStarImage.SetActive(true);
    }
}
