/*
 * Collectible that carries a randomly chosen special recipe and is generated only while special
 * recipes are available.
 */
using UnityEngine;

public class RecipeObject : TakeableObject
{
	public static int generatedProbabilityD = 1000;
	public override bool canGenerate (int inShape)
	{
		// Needs at least one available special recipe. An inShape of 1 or more also passes only on
		// a 1-in-generatedProbabilityD roll. Random.Range with int arguments excludes the maximum,
		// so the same holds for the index below.
		return FunSingleton<GameController>.Instance.availableSpecialRecipes.Count > 0 && (inShape < 1 || Random.Range(0, generatedProbabilityD) < 1) && base.canGenerate(inShape);
	}
	
	override public void ShowStarted()
	{
		base.ShowStarted();
		content.setRecipes(FunSingleton<GameController>.Instance.availableSpecialRecipes[Random.Range(0, FunSingleton<GameController>.Instance.availableSpecialRecipes.Count)]);
		Prefab.MaxActiveObjects = 0;
	}
		
}
