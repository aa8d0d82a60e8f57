/*
 * Collectible gem that feeds the magic meter. It hides itself if the meter is already full. On
 * pickup it adds to GemSetManager's count and records one ManaPotion before the base pickup runs.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite) )]
public class Gem : TakeableObject
{

    public override void FreeResources()
    {
        base.FreeResources();
    }

    public override void Show()
    {
        base.Show();

        if(GemSetManager.Instance.CollectedGems >= GemSetManager.Instance.GemsToCollect)
        {
            gameObject.SetActive(false);
        }
    }

    public override void OnMinerCollision()
    {
        GemSetManager.Instance.GemTaken();
        SpecialInvetory.Instance.AddSession("ManaPotion", 1);

        base.OnMinerCollision();
    }

}
