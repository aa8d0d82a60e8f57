// The energy parts of the game scene: the main menu's energy meter and the refill dialog's refiller.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetEnergy(Component[] all)
	{
		foreach (ScreenGuiContainer s in all.OfType<ScreenGuiContainer>().Where(s => s.MainScreenInstance.GetComponentInChildren<MenuEnergyMeter>(true) == null))
		{
			// the meter on the menu that the game shows, shown and hidden with it: a life per bottle (its fill covers
			// the bottle while the life is missing), the time to the next life and a "+" that opens the refill dialog
			EndScreen menu = s.MainScreenInstance;
			// its parts are all its own (none filled from the scene)
			GameObject go = new GameObject("MenuEnergyMeter");
			go.transform.parent = menu.transform;
			MenuEnergyMeter meter = go.AddComponent<MenuEnergyMeter>();
			meter.StateInPool = PoolableObject.STATE_IN_POOL.STATIC;
			meter.refillIn = Part<UILabel>(meter, "refillIn");
			meter.ActionButtonCollider = Part<BoxCollider>(meter, "EnergyPlus");
			meter.bottle = new GameObject("energyBottle").transform;
			meter.bottle.parent = meter.transform;
			Part<UISprite>(meter.bottle, "bottle").spriteName = "menu-energy-battery-big";
			Part<UISprite>(meter.bottle, "fill").spriteName = "menu-energy-battery-empty";
			meter.bottleMove = new Vector3(60f, 0f, 0f);
			meter.bottleMove2 = new Vector3(45f, 0f, 0f);
			menu.StaticSubGuis.Add(meter);
		}
		foreach (BigDialog d in all.OfType<BigDialog>().Where(d => d.refillHolder.GetComponent<EnergyRefiller>() == null))
		{
			// the refill dialog's wait and price: the refill title tells the wait, the crystal cost line the price
			EnergyRefiller refiller = d.refillHolder.AddComponent<EnergyRefiller>();
			refiller.parentDialog = d;
			refiller.time = d.refillTitle;
			refiller.cost = d.cost1Text;
			refiller.costHolder = d.costHolder1;
			refiller.button1Label = d.button1Label;
		}
	}
}
