using UnityEngine;
using Xunit;

public class ShopTests : EngineTest
{
	class ShopHost : AppFSM.AppFSMBase
	{
		new void Start()
		{
			base.Start();
			AppFSM.StateGroup menus = new AppFSM.StateGroup("Menus");
			MenuFSM.shopMenu = new ShopMenu("ShopMenu");
			LevelFSM.ingameGuiPurchase = new IngameGuiPurchase("IngameGuiPurchase");
			menus.AddState(MenuFSM.shopMenu);
			menus.AddState(LevelFSM.ingameGuiPurchase);
			AddState(menus);
		}

		void Update()
		{
			UpdateFSM();
		}
	}

	static GameObject Obj(string name, GameObject parent, float y = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(0f, y, 0f);
		return go;
	}

	static GameObject Text(string name, GameObject parent, bool forge = true)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("font"));
		go.AddComponent<CCText>();
		if (forge)
			go.AddComponent<ForgeTextBase>();
		go.AddComponent<ForgeTextEffect>();
		return go;
	}

	static GameObject Button(string name, GameObject parent, float y)
	{
		GameObject go = Obj(name, parent, y);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<ForgeSprite>();
		go.AddComponent<ForgeTwoStateButton>();
		return go;
	}

	static void BuildShopScene()
	{
		GameObject root = Obj("GuiShopRoot", null);
		root.AddComponent<ForgeGuiRoot>();
		GameObject bg = Obj("Background", root);
		GameObject msg = Obj("MessageBackground", bg);
		msg.AddComponent<MeshRenderer>();
		Text("LoadingText", msg, false);
		Obj("LoadingImage", Obj("LoadingImageRoot", msg)).AddComponent<MeshRenderer>();
		Text("ErrorText", msg);
		Text("ErrorButtonText", Button("ErrorButton", msg, 4f), false);
		Button("ShopBackButton", bg, 4f);
		GameObject slider = Obj("SlidingRoot", bg);
		Button("RestoreButton", slider, 3f);
		for (int i = 1; i <= 6; i++)
		{
			GameObject item = Obj("Item" + i, slider, 1.5f - i);
			item.AddComponent<ForgeSprite>();
			Obj("Patch", item).AddComponent<ForgeSprite>();
			GameObject icon = Obj("Icon", item);
			icon.AddComponent<ForgeSprite>();
			icon.AddComponent<ForgeOnOffGuiImage>();
			Obj("Lock", item).AddComponent<MeshRenderer>();
			Text("Description", item, false);
			GameObject number = Obj("Number", item);
			number.AddComponent<MeshRenderer>();
			Text("NumberText", number);
			Text("ButtonText", Button("BuyButton", item, 0f));
		}
	}

	static void PlaceTextMaterial()
	{
		EngineHost.PlaceResource(ForgeTextManager.GetLocalizedFontPath() + "materials/font", new Material(Shader.Find("font")));
	}

	static string Shown(string path)
	{
		return GameObject.Find("GuiShopRoot/Background/" + path).GetComponent<CCText>().Text;
	}

	// Taps the buy button of item i (world y = 1.5 - i; camera of size 5 at 960x640: 64 pixels a unit).
	static void TapItem(int i)
	{
		EngineHost.Tap(new Vector2(480f, 320f + 64f * (1.5f - i)));
		EngineHost.Step(3);
	}

	[Fact]
	public void M10_AnUnpaidPurchaseFailsAndOnlyATestSetSuccessCredits()
	{
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 0f, -10f);
		AlohaFSM.gameState = ((GameObject)Object.Instantiate(Resources.Load("Common/App/GameState"))).GetComponent<GameState>();
		Object.Instantiate(Resources.Load("Common/App/Advertisement"));
		PlaceTextMaterial();
		EngineHost.RegisterScene("GuiShop", BuildShopScene);
		new GameObject("App").AddComponent<ShopHost>();
		EngineHost.Step(10);
		ShopState shop = AlohaFSM.gameState.shop;
		Assert.True(MenuFSM.shopMenu.InputActive);
		Assert.Equal(GoogleIAB.StandInPrice, Shown("SlidingRoot/Item1/BuyButton/ButtonText"));

		TapItem(1);
		Assert.False(shop.JungleAndDesert);
		Assert.True(AlohaFSM.gameState.worlds[1].Locked);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_FAILED), Shown("MessageBackground/ErrorText"));

		EngineHost.Tap(new Vector2(10f, 10f));
		EngineHost.Step(2);
		GoogleIAB.SucceedNextPurchase();
		TapItem(1);
		Assert.True(shop.JungleAndDesert);
		foreach (WorldState world in new[] { AlohaFSM.gameState.worlds[1], AlohaFSM.gameState.worlds[2] })
			Assert.True(world.Purchased && !world.Locked);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT), Shown("SlidingRoot/Item1/BuyButton/ButtonText"));

		GoogleIAB.SucceedNextPurchase();
		TapItem(5);
		Assert.Equal(4, shop.Revive);
		Assert.Equal("x4", Shown("SlidingRoot/Item5/Number/NumberText"));
	}

	[Fact]
	public void S3_AForgeTextShowsTheTextOfItsIdWithTheCapitalsItsColorerMarks()
	{
		PlaceTextMaterial();
		GameObject go = Text("Title", null, false);
		CCTextRangeColorer colorer = go.AddComponent<CCTextRangeColorer>();
		colorer.color = Color.red;
		go.AddComponent<ForgeText>()._textId = 200;
		EngineHost.Step(2);

		CCText text = go.GetComponent<CCText>();
		Assert.Equal("Antarctic Endless", text.Text);
		Assert.Equal(16 * 4, text.mesh.colors.Length);
		Assert.Equal(Color.red, text.mesh.colors[3]);
		Assert.Equal(Color.white, text.mesh.colors[4]);
		Assert.Equal(Color.red, text.mesh.colors[9 * 4]);
	}
}
