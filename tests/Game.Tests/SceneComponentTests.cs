/*
 * Checks small scene components in isolation, with the engine reset before each test. Most tests
 * build an object inactive, set the component's fields, then activate it, so the component's
 * startup code already sees its configuration. Some results are checked right after activation,
 * others after a stepped frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneComponentTests
{
	public SceneComponentTests()
	{
		// This class does not derive from the shared test base, so it resets the engine itself for
		// an empty scene.
		EngineHost.Reset();
	}

	[Fact]
	public void SingletonInstantiatorSpawnsOnlyWhileTheTypeIsMissing()
	{
		GameObject prefab = EngineHost.NewPrefab("Sound");
		prefab.AddComponent<CYEUISwapper>();

		GameObject holder = new GameObject("holder");
		// Kept inactive so the instantiator's setup runs only after the prefab and type are
		// assigned.
		holder.SetActive(false);
		var spawner = holder.AddComponent<ELVONEXSingletonObjectInstantiator>();
		spawner.ObjectPrefab = prefab;
		spawner.RequiredType = "CYEUISwapper";
		spawner.KillMeOnSuccess = true;
		holder.SetActive(true);
		EngineHost.Frame();

		// The prefab's object appears under its own name. With KillMeOnSuccess the holder is
		// destroyed, so Unity's overloaded == reports it as null.
		Assert.NotNull(GameObject.Find("Sound"));
		Assert.True(holder == null);

		GameObject second = new GameObject("second");
		second.SetActive(false);
		var again = second.AddComponent<ELVONEXSingletonObjectInstantiator>();
		again.ObjectPrefab = prefab;
		again.RequiredType = "CYEUISwapper";
		second.SetActive(true);
		EngineHost.Frame();

		// The second instantiator finds a CYEUISwapper already present and spawns nothing, leaving
		// exactly one.
		Assert.Single(Object.FindObjectsOfType<CYEUISwapper>());
	}

	[Fact]
	public void ChangeObjectsParentMovesChildrenUnderTheParentFoundByPath()
	{
		GameObject canvas = new GameObject("Canvas");
		new GameObject("Panel").transform.SetParent(canvas.transform);
		canvas.AddComponent<CYEUISwapper>();

		GameObject holder = new GameObject("holder");
		holder.SetActive(false);
		new GameObject("a").transform.SetParent(holder.transform);
		new GameObject("b").transform.SetParent(holder.transform);
		var mover = holder.AddComponent<ELVONEXChangeObjectsParent>();
		// The parenthesised part names a component type the Canvas carries, and Panel is its
		// child. Activation moves both a and b under Panel.
		mover.TargetParentPath = "Canvas(!CYEUISwapper)/Panel";
		holder.SetActive(true);

		Transform panel = canvas.transform.Find("Panel");
		Assert.Equal(2, panel.childCount);
		Assert.Equal(0, holder.transform.childCount);

		GameObject failing = new GameObject("failing");
		failing.SetActive(false);
		new GameObject("c").transform.SetParent(failing.transform);
		// This Canvas lacks the named type, so no parent is found and the child stays put.
		failing.AddComponent<ELVONEXChangeObjectsParent>().TargetParentPath = "Canvas(!ELVONEXSwapImageSprite)";
		failing.SetActive(true);
		Assert.Equal(1, failing.transform.childCount);
	}

	[Fact]
	public void UISwapperShowsOnlyTheNamedPanel()
	{
		GameObject a = new GameObject("Main");
		GameObject b = new GameObject("Settings");
		var swapper = new GameObject("swapper").AddComponent<CYEUISwapper>();
		swapper.Panels = new[] { a, b };

		// Activating one panel deactivates the others, and an unknown name changes nothing.
		swapper.SetActivePanel("Main");
		swapper.SetActivePanel("Settings");
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);

		swapper.SetActivePanel("Nothing");
		Assert.True(b.activeSelf);
	}

	[Fact]
	public void SwapImageSpriteKeepsTheEarlierPicture()
	{
		Sprite first = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		Sprite second = Sprite.Create(new Texture2D(8, 2), new Rect(0, 0, 8, 2), Vector2.zero);
		GameObject go = new GameObject("icon");
		go.SetActive(false);
		go.AddComponent<Image>().sprite = first;
		var swap = go.AddComponent<ELVONEXSwapImageSprite>();
		go.SetActive(true);

		// After a swap the Image shows the new sprite and OldSprite holds the earlier one. A
		// second swap still leaves OldSprite at the first picture.
		swap.SetNewSprite(second);
		swap.SwapSprite();
		Assert.Same(second, go.GetComponent<Image>().sprite);
		Assert.Same(first, swap.OldSprite);
		swap.SwapSprite();
		Assert.Same(first, swap.OldSprite);
	}

	[Fact]
	public void ShopItemNameIsCompiledFromPlusSeparatedTerms()
	{
		var item = new GameObject("item").AddComponent<ELVONEXShopItem>();
		// Plus-separated terms are joined a frame later into the text Tent x2, and an empty
		// description stays empty.
		item.Name = "Shop/tent_name+ x2";
		item.Description = "";
		EngineHost.Frame();
		Assert.Equal("Tent x2", item.Name);
		Assert.Equal(string.Empty, item.Description);
	}
}
