/*
 * Toggles a boolean filter condition on each click, starting false in Start, and shows the ok
 * sprite at half scale when on, the false sprite at full scale when off.
 */
using UnityEngine;

public class FilterCheckButton : MonoBehaviour
{
	public UISprite sprite;

	public RecipeFilter filter;

	public string okBG = "menu-quests-completed";

	public string falseBG = "menu-equipment-minus-ico";

	private bool state;

	private void Start()
	{
		UIEventListener.Get(base.gameObject).onClick += stateChange;
		state = false;
		setBG();
		filter.changeFilterCondition(state);
	}

	private void setBG()
	{
		if (state)
		{
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprite, okBG, 0.5f);
			sprite.enabled = true;
		}
		else if (falseBG.Length < 1)
		{
			sprite.enabled = false;
		}
		else
		{
			FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprite, falseBG, 1f);
		}
	}

	private void stateChange(GameObject go)
	{
		state = !state;
		setBG();
		filter.changeFilterCondition(state);
	}
}
