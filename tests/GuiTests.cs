using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 6: a screen opens through Gui/GuiRoot (a SwitchingGuiContainer) and lays out a pooled table.
public class GuiTests : EngineTest
{
	class Numbers : GuiContentHandler
	{
		public int Count = 3;
		public override List<object> GetContentToBeDisplayed() { return Enumerable.Range(0, Count).Cast<object>().ToList(); }
	}

	static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent;
		return go;
	}

	// A pooled gui prefab (never awoken, as a prefab is) whose area is the scale of its collider.
	static T Prefab<T>(string name, Vector2 size) where T : Gui
	{
		GameObject go = Inactive(name);
		T gui = go.AddComponent<T>();
		gui.UsePool = PoolableObject.USE_POOL.GUI;
		GameObject box = new GameObject("area");
		box.transform.parent = go.transform;
		box.transform.localScale = new Vector3(size.x, size.y, 1);
		go.AddComponent<GuiAreaSimple>().AreaCollider = box.AddComponent<BoxCollider>();
		return gui;
	}

	// What the game scene holds for the interface: the gui pool and the GuiManager.
	static void GuiScene()
	{
		GameObject root = Inactive("gui");
		root.AddComponent<ObjectPoolsManager>().Gui = root.AddComponent<ObjectPool>();
		GuiManager manager = root.AddComponent<GuiManager>();
		UITableHeader header = Prefab<UITableHeader>("header", new Vector2(200, 30));
		header.UILabel_Header = new GameObject("label").AddComponent<UILabel>();
		header.UILabel_Header.transform.parent = header.transform;
		manager.UITableHeaderPrefab = header;
		manager._main2DCamera = new GameObject("cam").AddComponent<UICamera>();
		manager.GuiLayerGameobject = new GameObject("layer");
		manager.ShowingUpGuis = new List<string>();
		manager.HidingGuis = new List<string>();
		root.SetActive(true);
	}

	static UITableWithPooledContent Table(Transform parent, Numbers content, Gui item)
	{
		GameObject go = Inactive("table", parent);
		UITableWithPooledContent table = go.AddComponent<UITableWithPooledContent>();
		table.contentHandler = content;
		GuiCommonInstantier instantier = go.AddComponent<GuiCommonInstantier>();
		instantier.member = item;
		table.contentInstantier = instantier;
		table.myPanel = go.AddComponent<UIPanel>();
		table.myPanel.clipRange = new Vector4(0, 0, 1000, 1000);
		table.firsHelper = new GameObject("first").transform;
		table.endHelper = new GameObject("end").transform;
		table.offsetBetween = 5;
		go.SetActive(true);
		return table;
	}

	[Fact]
	public void ContainerShowsDefaultTableWhichLaysOutPooledItemsAndRelaysOnResize()
	{
		GuiScene();
		GameObject screen = Inactive("screen");
		SwitchingGuiContainer container = screen.AddComponent<SwitchingGuiContainer>();
		Numbers content = new GameObject("content").AddComponent<Numbers>();
		UITableWithPooledContent table = Table(screen.transform, content, Prefab<TableItemButton>("item", new Vector2(200, 40)));
		container.DefaultGui = table;
		screen.SetActive(true);

		container.Show();

		Assert.Same(table, container.CurrentDisplayedInstance);
		Assert.True(table.IsShowed);
		Assert.Equal(new[] { 0f, -45f, -90f }, table.positions.Select(p => p.y));
		Gui[] items = table.allItems.Cast<Gui>().ToArray();
		Assert.All(items, g => Assert.True(g.gameObject.activeInHierarchy));
		Assert.Equal(new Vector3(100, -65, 0), items[1].transform.localPosition);
		Assert.Equal(new[] { 0, 1, 2 }, items.Select(g => (int)((IGuiContainable)g).GetContent()));

		items[1].Area.Size = new Vector2(200, 80);
		Assert.Equal(-130f, table.positions[2].y);
		Assert.Equal(-150f, items[2].transform.localPosition.y);

		// Fewer contents: the item left over goes back to the pool; hiding the screen empties the table.
		content.Count = 2;
		table.UpdateContent();
		Assert.False(items[2].gameObject.activeSelf);
		container.Hide();
		Assert.Null(container.CurrentDisplayedInstance);
		Assert.False(table.IsShowed);
		Assert.Empty(table.allItems);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
