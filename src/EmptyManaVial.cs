/*
 * On miner contact, calls GemSetManager.TakeEmpty and adds one EmptyManaVial to the session
 * inventory.
 */
using UnityEngine;

public class EmptyManaVial : TakeableObject
{
    public override void OnMinerCollision()
    {
        GemSetManager.Instance.TakeEmpty();
        SpecialInvetory.Instance.AddSession("EmptyManaVial", 1);

        base.OnMinerCollision();
    }
}
