using UnityEngine;

/// <summary>
/// Quando il livello bonus è sbloccato, questo script sarà collegato ai comportamenti sui 2 pulsanti Locked e Unlocked
/// e avvierà l'animazione di sblocco ad inizializzazione già avvenuta.
/// </summary>
public class BonusLevelSelector : LevelSelectorBase
{
    public string levelName;
    private BonusLevelState levelState;

    public BonusLevelState GetLevelState()
    {
        return levelState;
    }

    public override string GetLevelName()
    {
        return levelName;
    }

    /// <summary>
    /// Shows the locked or unlocked button from the saved state of levelName; the cast fails if
    /// that level is not a bonus level.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        
        levelState = (BonusLevelState)AlohaFSM.gameState.GetLevel(levelName);
        if (levelState.Unlocked)
            Unlock();
        else
            Lock();
    }
}
