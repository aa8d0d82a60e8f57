/*
 * A popup for one shop offer. Awake stores it as the static instance and records its z.
 * presetToShow finds the offer by id across the shop's screens, refreshes its description, loads
 * it into the button, shows the button and then the popup. An unknown id only logs a warning.
 */
using UnityEngine;

public class ShopPackPopupper : PoolableHideable
{
	public static ShopPackPopupper instance;

	public static float myZ;

	public ShopPackButton button;

	public GameObject closeButton;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
		myZ = transform.localPosition.z;
		if (closeButton != null)
		{
			UIEventListener.Get(closeButton).onClick += delegate(GameObject go)
			{
				Hide();
			};
		}
	}

	public void presetToShow(string offerName)
	{
		ShopControler shop = FunSingleton<ShopControler>.Instance;
		InAppDescription desc = null;
		foreach (Gui gui in shop.switcher.AllSwitchingGuis)
		{
			ShopScreen screen = gui as ShopScreen;
			// Once an offer is found, later screens are not searched.
			if (screen != null && desc == null)
			{
				desc = screen.myInapps.Find(o => o.id == offerName);
			}
		}
		if (desc == null)
		{
			Debug.LogWarning("no shop offer " + offerName + " to show");
			return;
		}
		desc.checkContent();
		shop.UpdateIAPDescription(desc, true, false);
		button.loadDescription(desc, shop);
		// Shown under its current parent at its current local position, so it stays where it is
		// laid out.
		button.show(button.transform.parent, button.transform.localPosition);
		Show();
	}
}
