// The crafting parts of the game scene: the crafting screen shows its switching container (the experiment
// table or the recipes) and their tabs with it, and the container marks the screen's own experiment slots.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetCrafting(Component[] all)
	{
		foreach (ExperimentScreen s in all.OfType<ExperimentScreen>().Where(s => TemplateOf(s.transform) == null && !s.StaticSubGuis.Contains(s.SwitchingContainer)))
		{
			s.StaticSubGuis.Add(s.SwitchingContainer);
			s.StaticSubGuis.Add(s.SwitchingContainer.tabs);
			s.SwitchingContainer.slots = s.CraftingSlotsGui;
		}
	}
}
