/*
 * Builds the shop scene's object tree by name, registers it, and drives purchase, failure, restore
 * and the localized text component through button presses and frame steps.
 */
using UnityEngine;
using Xunit;
using static MenuKit;

public class ShopTests : EngineTest
{
	/// <summary>
	/// Creates under root the names the shop menu finds its parts by. These are a message panel
	/// with its loading and error parts, a back button, and a sliding root that holds a restore
	/// button and six items, Item1 to Item6, stacked one unit apart from y 2 down to y -3.
	/// </summary>
	internal static void Shop(GameObject root)
	{
		GameObject bg = Obj("Background", root);
		GameObject msg = Obj("MessageBackground", bg).With<MeshRenderer>();
		Text("LoadingText", msg).With<ForgeTextEffect>();
		Obj("LoadingImage", Obj("LoadingImageRoot", msg)).With<MeshRenderer>();
		Text("ErrorText", msg);
		Text("ErrorButtonText", Button("ErrorButton", msg, 0f, 4f)).With<ForgeTextEffect>();
		Button("ShopBackButton", bg, -6f, 4f);
		GameObject slider = Obj("SlidingRoot", bg);
		Button("RestoreButton", slider, 6f, 4f);
		for (int i = 1; i <= 6; i++)
		{
			GameObject item = Obj("Item" + i, slider, 0f, 3f - i).With<ForgeSprite>();
			Obj("Patch", item).With<ForgeSprite>();
			Obj("Icon", item).With<ForgeSprite>().With<ForgeOnOffGuiImage>();
			Obj("Lock", item).With<MeshRenderer>();
			Text("Description", item);
			Text("NumberText", Obj("Number", item).With<MeshRenderer>()).With<ForgeTextEffect>();
			Text("ButtonText", Button("BuyButton", item, 0f, 0f).With<ForgeSprite>()).With<ForgeTextEffect>();
		}
	}

	static string Shown(string path)
	{
		// The path is relative to GuiShopRoot/Background. GameObject.Find returns null for a
		// missing path, so a wrong path ends in a null reference rather than a failed assertion.
		return GameObject.Find("GuiShopRoot/Background/" + path).GetComponent<CCText>().Text;
	}

	[Fact]
	public void M10_AnUnpaidPurchaseFailsOnlyATestSetSuccessCreditsAndRestoreKeepsWhatWasBought()
	{
		EngineHost.RegisterScene("GuiShop", Scene("GuiShopRoot", Shop));
		App("ShopMenu", "GuiMainmenu");
		EngineHost.Step(10);
		ShopState shop = AlohaFSM.gameState.shop;
		Assert.True(MenuFSM.shopMenu.InputActive);
		Assert.Equal(GoogleIAB.StandInPrice, Shown("SlidingRoot/Item1/BuyButton/ButtonText"));

		Press("GuiShopRoot/Background/SlidingRoot/Item1/BuyButton");
		// With no success set, the purchase fails: the flag stays off, world 1 stays locked and
		// the error text is shown.
		Assert.False(shop.JungleAndDesert);
		Assert.True(AlohaFSM.gameState.worlds[1].Locked);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_FAILED), Shown("MessageBackground/ErrorText"));

		Press("GuiShopRoot/Background/MessageBackground/ErrorButton");
		// The error button dismisses the message, and SucceedNextPurchase lets only the next
		// purchase through.
		GoogleIAB.SucceedNextPurchase();
		Press("GuiShopRoot/Background/SlidingRoot/Item1/BuyButton");
		Assert.True(shop.JungleAndDesert);
		// Buying Item1 marks both world 1 and world 2 as purchased and unlocked.
		foreach (WorldState world in new[] { AlohaFSM.gameState.worlds[1], AlohaFSM.gameState.worlds[2] })
			Assert.True(world.Purchased && !world.Locked);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT), Shown("SlidingRoot/Item1/BuyButton/ButtonText"));

		GoogleIAB.SucceedNextPurchase();
		Press("GuiShopRoot/Background/SlidingRoot/Item5/BuyButton");
		// Buying Item5 brings Revive to 4, and the item's number text shows it as "x4".
		Assert.Equal(4, shop.Revive);
		Assert.Equal("x4", Shown("SlidingRoot/Item5/Number/NumberText"));

		Back();
		Press("GuiElement_moregames/MoreGamesButton");
		EngineHost.Step(10);
		// The restore runs after going back and pressing the more-games button, and it keeps the
		// bought pack and its label.
		Press("GuiShopRoot/Background/SlidingRoot/RestoreButton");
		Assert.True(shop.JungleAndDesert);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT), Shown("SlidingRoot/Item1/BuyButton/ButtonText"));
	}

	[Fact]
	public void ACCTextForgeTextShowsTheTextOfItsIdWithTheCapitalsItsColorerMarks()
	{
		EngineHost.PlaceResource(ForgeTextManager.GetLocalizedFontPath() + "materials/font", new Material(Shader.Find("font")));
		GameObject go = Obj("Title", null).With<MeshRenderer>().With<CCText>().With<CCTextRangeColorer>().With<ForgeText>();
		go.renderer.sharedMaterial = new Material(Shader.Find("font"));
		go.GetComponent<CCTextRangeColorer>().color = Color.red;
		go.GetComponent<ForgeText>()._textId = 200;
		EngineHost.Step(2);

		CCText text = go.GetComponent<CCText>();
		Assert.Equal("Antarctic Endless", text.Text);
		// "Antarctic Endless" has 17 characters, but the space gets no quad, so 16 glyphs of 4
		// vertices give 64 colours.
		Assert.Equal(16 * 4, text.mesh.colors.Length);
		// Vertex 3 belongs to the capital A and vertex 4 starts the lowercase n. Glyph 9 is the
		// capital E, which is red again.
		Assert.Equal(Color.red, text.mesh.colors[3]);
		Assert.Equal(Color.white, text.mesh.colors[4]);
		Assert.Equal(Color.red, text.mesh.colors[9 * 4]);
	}
}
