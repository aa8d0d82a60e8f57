/*
 * A net enemy that slows the miner and drains energy in timed steps while the miner stays inside
 * it. When the generator parent is set on an initialised object, it fills the span of the
 * generator's columns with part objects and sizes the box collider to cover them. OnTriggerStay
 * recomputes EnergyDecrease from the time since the last charge. Once a full per-second amount has
 * built up, it reruns the collision handling, which restarts that time. Leaving the net restores
 * the base decrease, the label and normal speed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This enemy will momentarily slow the miner down
/// </summary>
public class SpiderNetEnemy : Enemy
{

    /// <summary>
    /// Decrease per second, by world
    /// </summary>
    public float[] decreapePerSecByWorld;
    public float decreapePerSec = 2;
    public PoolableObject partPrefab;

    List<PoolableObject> partprefabs;

    /// <summary>
    /// Set in InitialiseObject and cleared in FreeResources, so parts are built only when the
    /// generator parent is assigned after initialisation.
    /// </summary>
    bool isInitialized;

    int baseDecreaseEnergy;
    public BoxCollider boxCollider;
    public override Generator GeneratorParent
    {
        get
        {
            return base.GeneratorParent;
        }
        set
        {
            base.GeneratorParent = value;
            if (_GeneratorParent != null && isInitialized)
            {
                // Rows extend toward positive y when isUpUpUp is set and toward negative y
                // otherwise.
                var changeY = Miner.Instance.isUpUpUp ? 1 : -1;
                Vector3 pos = Vector3.zero;
                // Parts run from one column left of this object to TakenCols columns right, across
                // TakenRows rows, skipping cell (0,0) at this object's position. With columns 3 to
                // 5 and 2 rows, TakenCols is 2 and c runs from -1 to 2, giving 4 × 2 − 1 = 7
                // parts.
                TakenCols = _GeneratorParent.GeneratorController.MaxColGenerated - _GeneratorParent.GeneratorController.MinColGenerated;
                for (int c = -1; c < TakenCols + 1; c++)
                {
                    pos.x = c *  _GeneratorParent.GeneratorController.positionMapper.ColDistance;
                    for (int r = 0; r < TakenRows; r++)
                    {
                        if (c != 0 || r != 0)
                        {
                            pos.y = changeY * r * _GeneratorParent.GeneratorController.positionMapper.RowDistance;
                            var obj = partPrefab.InstantiateAsChildAtLocal(pos, Quaternion.identity, transform);
                            partprefabs.Add(obj);
                        }
                    }
                }
                // The collider spans TakenCols + 1 column distances, and TakenRows row distances
                // less 2 units. It is centred halfway between column 0 and column TakenCols − 1,
                // and halfway across the rows in their growth direction.
                var deltaX = (TakenCols + 1) * _GeneratorParent.GeneratorController.positionMapper.ColDistance;
                var deltaY = TakenRows * _GeneratorParent.GeneratorController.positionMapper.RowDistance;
                var deltaXCenter = (TakenCols - 1) * _GeneratorParent.GeneratorController.positionMapper.ColDistance;
                var deltaYCenter = deltaY - _GeneratorParent.GeneratorController.positionMapper.RowDistance;
                boxCollider.size = new Vector3(deltaX, deltaY -2, 1);
                boxCollider.center = new Vector3(deltaXCenter * 0.5f, changeY * deltaYCenter * 0.5f, 0);

            }
        }
    }
    public override void InitialiseObject()
    {
        if (partprefabs == null) partprefabs = new List<PoolableObject>();
        canShowLabel = true;
        isInitialized = true;
        base.InitialiseObject();
        // The inspector value of EnergyDecrease is kept so OnTriggerExit can restore it after
        // OnTriggerStay overwrites it.
        baseDecreaseEnergy = EnergyDecrease;
        if (decreapePerSecByWorld != null && decreapePerSecByWorld.Length > 0)
        {

            // The rate table is indexed by mine background type, plus 2 in heroic mode, so type 1
            // in heroic reads entry 3. An index past the table keeps the current decreapePerSec.
            int index = (int)MineManager.Instance.selectedMineData.mineBGType;
            if (MineManager.Instance.isHeroic)
            {
                index += 2;
            }
            if (index < decreapePerSecByWorld.Length)
            {
                decreapePerSec = decreapePerSecByWorld[index];
            }
        }
    }
    public override void FreeResources()
    {

        for (int i = 0; i < partprefabs.Count; i++)
        {
            partprefabs[i].MarkAsPoolFree();
        }
        partprefabs.Clear();
        isInitialized = false;
        base.FreeResources();
    }

    public override void OnMinerCollision()
    {
        base.OnMinerCollision();
        // Restarting the timer makes each charge from OnTriggerStay cover only the time since the
        // previous one.
        lastDecreaseTime = Time.time;
        Miner.Instance.useSpiderwebSpeed = true;
        alreadyAdded = true;

    }
    public float lastDecreaseTime;
    /// <summary>
    /// The override has an empty body, so collecting this enemy does nothing.
    /// </summary>
    public override void collectItem()
    {
    }

    public override void OnTriggerStay(Collider other)
    {
        base.OnTriggerStay(other);
        if (other.tag == "Miner" && Miner.Instance.IsAlive && !isImuneThisDig[tag])
        {

            // EnergyDecrease is the whole number of units accrued since lastDecreaseTime. With
            // decreapePerSec 2 and 1.2 s elapsed, it is floor(2.4) = 2, which reaches the
            // threshold and triggers a charge with the label hidden.
            EnergyDecrease = (int)Mathf.FloorToInt((decreapePerSec) * ((Time.time - lastDecreaseTime)));
            if (EnergyDecrease >= decreapePerSec)
            {
                canShowLabel = false;
                OnMinerCollision();
            }
        }
    }
    public override void OnTriggerExit(Collider col)
    {
        base.OnTriggerExit(col);
        if (col.tag != "Miner") return;
        EnergyDecrease = baseDecreaseEnergy;
        canShowLabel = true;
        Miner.Instance.useSpiderwebSpeed = false;
    }
}
