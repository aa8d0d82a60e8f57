/*
 * Potion that restores energy. InitialiseObject picks healthAdd for the world and big variant.
 * Pickup adds the energy, shows a positive number and records a healPotion.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthPotion : TakeableObject
{
    public int healthAdd;

    public List<int> healthAddByWorld;
    public static int potionProbabilityInShape = 25;

    public override void OnMinerCollision()
    {
        EnergyManagerWithBatteries.Instance.IncreaseGameEnergy(healthAdd, true, true);
        base.OnMinerCollision();

        Miner.Instance.onEnemyCollision(healthAdd, labelOffset, 1, true);
        SpecialInvetory.Instance.AddSession("healPotion", 1);
    }
    public override bool canGenerate(int inShape)
    {
        // Outside a shape (inShape below 1) the base rule alone decides. Inside a shape it also
        // needs a roll under potionProbabilityInShape, 25 in 100 by default.
        return base.canGenerate(inShape)&& (inShape < 1 || UnityEngine.Random.Range(0,100)< potionProbabilityInShape);
    }
    public override void InitialiseObject()
    {
        base.InitialiseObject();
        bool set = false;
        // Fixed at 0, so the first bigEnemis flag decides the big variant. Example: world 2, big:
        // index 5, clamped to the list's end.
        int bigIndex = 0;
        DataForMine dfm = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
        if (bigIndex >= 0 && bigIndex < dfm.bigEnemis.Length)
        {
            set = dfm.bigEnemis[bigIndex];
        }
        int index = (int)dfm.mineBGType;
        index *= 2;
        if (set)
            index++;

        if (healthAddByWorld!=null && healthAddByWorld.Count > 0)
        {
            if (index >= healthAddByWorld.Count)
                index = healthAddByWorld.Count - 1;
            healthAdd = healthAddByWorld[index];
        }

    }
}
