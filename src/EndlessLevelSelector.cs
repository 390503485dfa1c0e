using UnityEngine;

/// <summary>
/// Quando il livello endless è sbloccato, questo script sarà collegato ai comportamenti sui 2 pulsanti Locked e Unlocked
/// e avvierà l'animazione di sblocco ad inizializzazione già avvenuta.
/// </summary>
public class EndlessLevelSelector : LevelSelectorBase
{
    public string levelName;
    private EndlessLevelState levelState;

    public EndlessLevelState GetLevelState()
    {
        return levelState;
    }

    public override string GetLevelName()
    {
        return levelName;
    }

    protected override void Start()
    {
        base.Start();

        // Picks the second clip in the Animation component when unlocked, the first otherwise, so
        // the component's clip order matters.
        int animationId = 0;
        levelState = (EndlessLevelState)AlohaFSM.gameState.GetLevel(levelName);
        if (levelState.Unlocked)
        {
            Unlock();

            //sblocco
            animationId = 1;
        }
        else
        {
            Lock();

            //non sbloccato
            animationId = 0;
        }

        int i = 0;
        // Only assigns the default clip; nothing is played here.
        foreach (AnimationState agState in animation)
        {
            if (i == animationId)
            {
                animation.clip = agState.clip;                
            }
            ++i;
        }
    }
}
