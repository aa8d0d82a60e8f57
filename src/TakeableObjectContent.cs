/*
 * Holds the item and recipe names granted on pickup. AddContentToInvetories adds one of each to
 * the session inventories and reports each recipe to the game controller.
 */
using UnityEngine;

public class TakeableObjectContent : FunBehaviour {

	public string[] InventoryItems;
	public string[] Recipes;

	public void AddContentToInvetories()
	{
		foreach (var itemName in InventoryItems) {
			InventoryOfItems.Instance.AddSession( itemName , 1);
		}
		
		foreach (var recipeName in Recipes) {
			InventoryOfRecipes.Instance.AddSession(recipeName, 1);
			GameController.Instance.recipeGainetInGame ( recipeName );
		}
		
	}

	/// <summary>
	/// setContent and setRecipes overwrite only slot 0, so each array needs at least one element.
	/// </summary>
	public void setContent ( string itemName ) {
		InventoryItems[0] = itemName;
	}

	public void setRecipes ( string recipeName ) {
		Recipes[0] = recipeName;
	}
}
