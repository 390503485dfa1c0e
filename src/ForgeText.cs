/*
 * Shows the string looked up by a numeric text ID on this object's CCText and, when updateChildren
 * is set, on child CCText components that have no ForgeText of their own. Setting textId refreshes
 * at once.
 */
using UnityEngine;

public class ForgeText : ForgeTextBase
{
	public int _textId;
	
	public int textId
	{
		get
		{
			return _textId;
		}
		set
		{
			_textId = value;
			UpdateText();
		}
	}

	public override void UpdateText()
	{
		CCText text = GetComponent<CCText>();

		UpdateTextFont();
		
		string txt = ForgeTextManager.GetText(_textId);
		
		if (text != null) {
			// A null lookup shows a placeholder instead of leaving the old text in place.
			if (txt != null) {
				text.Text = txt;
				text.UpdateText();
			}
			else {
				text.Text = "-- Invalid text ID --";
				text.UpdateText();
			}
		}
		
		if (updateChildren) {
			for (int i = 0; i < transform.GetChildCount(); i++) {
				GameObject child = transform.GetChild(i).gameObject;
				CCText childText = child.GetComponent<CCText>();
				ForgeText childForgeText = child.GetComponent<ForgeText>();
				
				if (childForgeText != null)  {
					//found another ForgeText in the hierarchy
					//do not override it's text ID
					continue;
				}
				
				if (childText != null) {
					childText.Text = txt != null ? txt : "-- Invalid text ID --";
					childText.UpdateText();
				}
			}
		}

		// The size update runs last, after every text has been set.
		UpdateTextSize();
	}
}
