/*
 * Sets the revive button's counter to the current level's revive count, and its label to the
 * save-me text when any revives are left or to the buy text otherwise.
 */
using UnityEngine;

public class ReviveOrBuy : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        CCText text = transform.FindChild("ReviveButton/ReviveText").GetComponent<CCText>();
        CCText textCounter = transform.FindChild("ReviveButton/CounterText").GetComponent<CCText>();
        textCounter.Text = "x" + AlohaFSM.gameState.shop.CurrentLevelRevive.ToString();
        // When no revives remain, the label switches to buy.
        if(AlohaFSM.gameState.shop.CurrentLevelRevive > 0)
        {
            text.Text = ForgeTextManager.GetText(AppSettings.TEXT_ID_SAVE_ME);
        }
        else
        {
            text.Text = ForgeTextManager.GetText(AppSettings.TEXT_ID_BUY);
        }
        
	}
}
