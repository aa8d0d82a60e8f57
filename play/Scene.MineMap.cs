// The mine map's parts: the map screen, its panel's clip range, the world gates' pictures and the shadows past
// them, the world gate dialog's friend holders and the event mines that the special offers switch on.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetMineMap(Component[] all)
	{
		foreach (EndScreenMainContainer c in all.OfType<EndScreenMainContainer>().Where(c => TemplateOf(c.transform) == null && !(c.GuiSubscreen_MineMap is MineMap)))
		{
			// the map screen is a MineMap (its stars label, its menu name); it keeps what hangs under the plain one
			GuiRoot old = c.GuiSubscreen_MineMap;
			GameObject go = new GameObject(old.name);
			go.transform.parent = old.transform.parent;
			go.transform.localPosition = old.transform.localPosition;
			go.SetActive(old.gameObject.activeSelf);
			MineMap map = go.AddComponent<MineMap>();
			const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (System.Type t = typeof(GuiRoot); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(fields | BindingFlags.DeclaredOnly).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
				{
					f.SetValue(map, f.GetValue(old));
				}
			}
			EngineHost.Fill(map);
			foreach (Transform child in old.transform.Cast<Transform>().ToList())
			{
				child.parent = go.transform;
			}
			foreach (Component holder in all.Where(h => h != null && h != old))
			{
				foreach (FieldInfo f in holder.GetType().GetFields(fields).Where(f => f.FieldType.IsAssignableFrom(typeof(MineMap)) && f.GetValue(holder) == old))
				{
					f.SetValue(holder, map);
				}
			}
			for (int i = 0; i < c.AllSwitchingGuis.Count; i++)
			{
				if (c.AllSwitchingGuis[i] == old)
				{
					c.AllSwitchingGuis[i] = map;
				}
			}
			Object.DestroyImmediate(old.gameObject);
		}
		foreach (MinemapSetter m in all.OfType<MinemapSetter>().Where(m => m != null && m.dragPanel.panelClip.w == 0f))
		{
			// the map panel clips to a phone screen in the interface's units (laid out 2048 high): the mines, gates
			// and coins near its view are built
			UIPanel panel = m.dragPanel.GetComponent<UIPanel>() ?? Add<UIPanel>(m.dragPanel.gameObject);
			panel.clipping = UIPanel.Clipping.SoftClip;
			panel.clipRange = new Vector4(0f, 0f, 2048f * UnityEngine.Screen.width / UnityEngine.Screen.height, 2048f);
		}
		foreach (MinemapSetter m in all.OfType<MinemapSetter>().Where(m => m != null && m.minePartShadow.Length == 0))
		{
			// the shadow over the map past each world gate, one per gate (three on the map); the map switches
			// them on and off by the gate's index
			m.minePartShadow = Enumerable.Range(0, 3).Select(i => new GameObject("minePartShadow" + i)).ToArray();
			foreach (GameObject shadow in m.minePartShadow)
			{
				shadow.transform.parent = m.transform;
			}
		}
		foreach (MineGate g in all.OfType<MineGate>().Where(g => g != null && g.sprites.Length == 0))
		{
			// the gate's pictures: its middle, its lock and its two chains; the lock's grows as the gate breaks open
			g.sprites = new[] { g.middle, g.locker, g.leftChain, g.rightChain }.Select(Add<UISprite>).ToArray();
		}
		foreach (MineGateDialog d in all.OfType<MineGateDialog>().Where(d => d != null && d.playerHolders.Length == 0))
		{
			// the friends whose playing opens the world: three places
			d.playerHolders = Parts<InvitePlayerHolder>(d, "player", 3);
		}
		foreach (SpecialOfferManager s in all.OfType<SpecialOfferManager>().Where(s => s != null && (s.specialOfferMines == null || s.specialOfferMines.Count == 0)))
		{
			// the event mines, one per special offer, as the scene's assets
			s.specialOfferMines = Enumerable.Range(0, SpecialOfferManager.SpecialMines).Select(i => Resources.Load<DataForMine>("EventMines/eventMine" + i)).ToList();
		}
	}
}
