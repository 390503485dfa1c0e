using UnityEngine;

/// <summary>
/// Questo script viene collegato all'immagine di copertina di ogni mondo e si occupa di
/// disabilitare l'immagine a seconda dello stato dello sblocco. Gestisce anche le animazioni
/// quando viene attivato un mondo.
/// </summary>
public class WorldLock : MonoBehaviour
{
    /// <summary>
    /// Shows the lock cover when the world is locked or not purchased, hides it only when both
    /// allow play.
    /// </summary>
    public string world;

    // Use this for initialization
    void Start()
    {
        if (AlohaFSM.gameState.GetWorld(world).Locked || !AlohaFSM.gameState.GetWorld(world).Purchased)
        {
            renderer.enabled = true;
        }
        else
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// Plays the cover animation only when the cover is visible and not already animating.
    /// </summary>
    public void HasBeenClicked()
    {
        if (renderer.enabled && !animation.isPlaying)
            animation.Play();
    }

    public void DidBecameChosen()
    {
    }
}
