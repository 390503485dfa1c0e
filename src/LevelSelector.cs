/*
 * Level button that reads its LevelState by levelName at start, shows the locked or unlocked
 * button accordingly, and marks each of the level's stars as found or not found.
 */
using UnityEngine;

/// <summary>
/// Quando il livello è sbloccato, questo script sarà collegato ai comportamenti sui 2 pulsanti Locked e Unlocked
/// e avvierà l'animazione di sblocco ad inizializzazione già avvenuta.
/// </summary>
public class LevelSelector : LevelSelectorBase
{
    public string levelName;
    public string nextLevel;
    public string bonus;
    private LevelState levelState;

    public LevelState GetLevelState()
    {
        return levelState;
    }

    protected override void Start()
    {
        base.Start();

        levelState = (LevelState)AlohaFSM.gameState.GetLevel(levelName);
        if (levelState.Unlocked)
            Unlock();
        else
            Lock();

        // Runs after base.Start has wired the buttons.
        SetStarsFound(levelState);
    }

    public override string GetLevelName()
    {
        return levelName;
    }

    private void SetStarsFound(LevelState s)
    {
        for (int i = 0; i < AppSettings.STARS_PER_LEVEL; ++i)
        {
            if (s.IsStarFound(i))
                GetStar(i).GetComponent<LevelSelectorStar>().SetFound();
            else
                GetStar(i).GetComponent<LevelSelectorStar>().SetNotFound();
        }
    }

    private GameObject GetStar(int i)
    {
        // Star i lives at GuiElement_star{i}/Star{i}, e.g. GuiElement_star0/Star0; when it is
        // absent an error is logged and null is returned.
        Transform starImageTransform = MyTransform.FindChild("GuiElement_star" + i + "/Star" + i);
        if (starImageTransform != null)
            return starImageTransform.gameObject;
        Utils.LogError("Cannot find Star {0} in {1}", i, this.name);
        return null;
    }
}
