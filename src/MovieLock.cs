using UnityEngine;

/// <summary>
/// Questo script viene collegato all'immagine di copertina del post scena e si occupa di
/// disabilitare l'immagine e di permettere la visualizzazione del testo. Questo valido se non
/// era sbolloccato, altrimenti si lascia la copertina.
/// </summary>
public class MovieLock : MonoBehaviour
{
    /// <summary>
    /// Hides the cover and shows the text once the movie is unlocked; otherwise the cover stays.
    /// </summary>
    public string movie;

	// Use this for initialization
	void Start ()
    {
        if(AlohaFSM.gameState.GetMovie(movie).Unlocked)
        {
            renderer.enabled = false;
            ForgeTextEffect fte = transform.parent.FindChild("GuiTextNew").GetComponent<ForgeTextEffect>();
            fte.visible = true;
            fte.UpdateEffects();
        }
        else
        {
            renderer.enabled = true;
        }
	}
	
	/// <summary>
	/// Plays the cover animation only while the cover is shown and not already playing.
	/// </summary>
	public void HasBeenClicked()
    {
        if(renderer.enabled && !animation.isPlaying)
            animation.Play();
    }
}
