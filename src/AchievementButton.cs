/*
 * Drives one tile in the achievements menu. The tile's texture pair comes from its index and
 * whether the matching achievement is unlocked. Pressing the tile fills the menu's name and
 * description texts and moves the highlight to it. The menu keeps the currently selected tile, so
 * only one stays highlighted.
 */
using UnityEngine;

public class AchievementButton : MonoBehaviour
{	
	public int achievementIndex;
	
	private ForgeTextBase nameText;
	private ForgeTextBase descText;
	
	private AchievementsMenu menu;
	
	private string selectedTexture;
	private string normalTexture;

	public void Awake()
	{
		// Texture numbers start at 1, so index 0 gives a1_achieved and a1_achieved_selected when
		// unlocked, or a1_locked and a1_locked_selected when locked.
		int textureNumber = achievementIndex + 1;
		
		if (AlohaFSM.gameState.achievements[achievementIndex].Unlocked) {
			normalTexture = "a" + textureNumber + "_achieved";
			selectedTexture = normalTexture + "_selected";
		} else {
			normalTexture = "a" + textureNumber + "_locked";
			selectedTexture = normalTexture + "_selected";
		}
		
		ForgeTwoStateButton button = GetComponent<ForgeTwoStateButton>();
		
        button.normalTexture = normalTexture;
        button.pressedTexture = selectedTexture;
	}
	
	public void Start()
	{
		ForgeTwoStateButton button = GetComponent<ForgeTwoStateButton>();
		
        button.normalTexture = normalTexture;
        button.pressedTexture = selectedTexture;
	}
	
	public void SetMenuRef(AchievementsMenu m)
	{
		menu = m;
	}
	
	public void SetSelected()
	{
		ForgeTwoStateButton button = GetComponent<ForgeTwoStateButton>();
		
        // Both the button's resting texture and the sprite's current texture are switched, so the
        // tile stays highlighted after release.
        button.normalTexture = selectedTexture;
		
		ForgeSprite sprite = GetComponent<ForgeSprite>();
		
		sprite.textureName = selectedTexture;
	}
	
	public void SetDeselected()
	{
		ForgeTwoStateButton button = GetComponent<ForgeTwoStateButton>();
			
		button.normalTexture = normalTexture;
		
		ForgeSprite sprite = GetComponent<ForgeSprite>();
		
		sprite.textureName = normalTexture;
	}
	
	public void OnPressed()
	{
		// Text ids step by 3 per achievement, so index 2 reads base plus 6 for both name and
		// description. SetMenuRef must have been called first, or menu is null here.
		menu.nameText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_NAME_BASE + achievementIndex * 3);
		menu.nameText.UpdateText();
		menu.descText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_DESC_BASE + achievementIndex * 3);
		menu.descText.UpdateText();
		
		// reset text message
		menu.noteText.textString = string.Empty;
		menu.noteText.UpdateText();
		
		
		if (menu.selectedButton != null) {
			menu.selectedButton.SetDeselected();
		}
		
		menu.selectedButton = this;
		SetSelected();
	}
}
