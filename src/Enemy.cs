/*
 * Enemies that hurt the miner on contact and report kills. InitialiseObject picks the label, the
 * damage and the poison and fire values for the current mine world, the big variant and heroic
 * mode. OnMinerCollision either applies damage and status effects and removes the enemy, or, when
 * harm is skipped, reports the kill once through EnemyKilled and hands off to the base pickup. The
 * alreadyAdded flag links the collision, collect and near-miss paths so a kill is counted once.
 * EnemySubCollider adds separate damaging trigger zones under a parent enemy. The subclasses layer
 * held ingredients and miner effects on top of the same collision flow.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Enemy : TakeableObject
{
    /// <summary>
    /// Invoked with StatisticsName directly, without a null check, so a handler must be subscribed
    /// before any kill path runs.
    /// </summary>
    public static event Action<string> EnemyKilled;

    /// <summary>
    /// When true, canGenerate rejects bombs and stones in about 3 of every 100 calls.
    /// </summary>
    public static bool replaceChance = false;

    /// <summary>
    /// When set and the equipment reports a bomb shield, a damaging collision uses up the shield
    /// instead of costing energy.
    /// </summary>
    public bool useBombShield;
 

    /// <summary>
    /// Indexed by world times two, plus one for the big variant, plus four in heroic mode. The
    /// index is clamped to the last entry.
    /// </summary>
    public List<int> energyDecreaseByWorld;


    /// <summary>
    /// Indexed by the mine background type alone and clamped to the list's bounds.
    /// </summary>
    public List<string> nameByWorld;


    public string StatisticsName;
  /// <summary>
  /// Drillable enemies deal no damage while the miner is really drilling. They also keep the drill
  /// from stopping through OnTriggerStay.
  /// </summary>
  public bool drillable;


    public bool canSound =true;

    public int EnergyDecrease = 10;

    public float poisonTime;
    /// <summary>
    /// Any value above zero makes a damaging hit call setPoisoned. The value is overwritten from
    /// poisonStreangeByWorld when that list has entries.
    /// </summary>
    public float poisonStreange; // 1.2 == 20% more time

    public List<int> poisonStreangeByWorld;


    public float fireTime;
    public float fireDemage;
    public List<int> fireDemageByWorld;

    public bool randomRotation;
    public NearMissChecker nearMissChecker;

    /// <summary>
    /// Keyed by object tag. OnMinerCollision indexes it with the tag directly, so an enemy whose
    /// tag is not a key throws KeyNotFoundException. A true entry makes that tag harmless.
    /// </summary>
    static public Dictionary<string , bool> isImuneThisDig = new Dictionary<string, bool>()
    {
            {"spider" , false},
            {"bomb"     , false},
            {"stone"   ,false  },
            {"worm"   ,false  },
            {"box"   ,false  },
            {"oil"   ,false  },
            {"iceBlock"   ,false  },
            {"skeleton"   ,false  },
            {"spaceship"   ,false  },
            {"saw"   ,false  },
            {"lava"   ,false  },
            {"poisonCloud"   ,false  },
            {"spiderNet"   ,false  },
            {"halucinogen"   ,false  },
            {"viciousRoot"   ,false  },
            {"icicle"   ,false  },
            {"slime"   ,false  },
            {"grumpyRobot"   ,false  },

           { "LaserEmiter"    ,false  },
           { "LaserReceiver"    ,false  },
           { "Laser"    ,false  },
           { "Troglodyte"    ,false  }

    };

    /// <summary>
    /// Makes sure EnemyKilled fires once per kill. It is cleared on InitialiseObject and, for
    /// multi-cell objects, on trigger exit.
    /// </summary>
    protected bool alreadyAdded;

    /// <summary>
    /// Index into the mine's bigEnemis flags. Out of range, including the default -1, means the big
    /// variant is never chosen.
    /// </summary>
    public int bigIndex= -1;

    public override bool canGenerate(int inShape)
    {

        // Range(0, 100) yields 0 to 99, so the check passes for 3 values out of 100.
        if (replaceChance && UnityEngine.Random.Range(0, 100) < 3)
        {
            if ( tag=="bomb" || tag=="stone")
                return false;
        }

        return base.canGenerate(inShape);
    }

    /// <summary>
    /// Worked case: mineBGType 1 with the big flag set and heroic mode on. The name uses index 1.
    /// The near-miss checker gets 1*2+1 = 3. The stat lists use 3+4 = 7, which a 5-entry list
    /// clamps to 4.
    /// </summary>
    public override void InitialiseObject()
    {
        bool set = false;

        DataForMine dfm = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
        if(bigIndex>=0 && bigIndex < dfm.bigEnemis.Length)
        {
            if (variableSprite != null)
                variableSprite.useBig = dfm.bigEnemis[bigIndex];
            set = dfm.bigEnemis[bigIndex];
        }

        int index = (int)dfm.mineBGType;
        if(nameByWorld!=null && nameByWorld.Count>0)
        {
            int asIndex = index;
            if(asIndex <0)
                asIndex = 0;

            if (asIndex >= nameByWorld.Count)
                asIndex = nameByWorld.Count - 1;
            labelName = nameByWorld[asIndex];
        }


        // Doubling gives each world a normal slot and a big slot.
        index *= 2;
      
        base.InitialiseObject();

        if(randomRotation)
            OnShowStarted += setRotation;
      
       if (set)
            index++;
        
        
        // The near-miss checker receives the index before the heroic offset is added.
        if (nearMissChecker!=null)
            nearMissChecker.showStart(index);
      
        alreadyAdded = false;


        // The heroic offset of 4 affects only the stat lists below.
        if (InGameSerializedSingleton<MineManager>.Instance.isHeroic)
        {
            index += 4;
        }

        if(energyDecreaseByWorld!=null && energyDecreaseByWorld.Count>0)
        {
            int listIndex = index;
            if (listIndex >= energyDecreaseByWorld.Count)
                listIndex = energyDecreaseByWorld.Count - 1;
            EnergyDecrease = energyDecreaseByWorld[ listIndex];
        }
        if (poisonStreangeByWorld!=null && poisonStreangeByWorld.Count > 0)
        {
            int listIndex = index;
            if (listIndex >= poisonStreangeByWorld.Count)
                listIndex = poisonStreangeByWorld.Count - 1;
            poisonStreange = poisonStreangeByWorld[listIndex];
        }
        if (fireDemageByWorld!=null && fireDemageByWorld.Count > 0)
        {
            int listIndex = index;
            if (listIndex >= fireDemageByWorld.Count)
                listIndex = fireDemageByWorld.Count - 1;
            fireDemage = fireDemageByWorld[listIndex];
        }
    }
    /// <summary>
    /// Picks a random angle in 10-degree steps from 0 to 350. A variableSprite that disallows
    /// rotation resets the rotation to identity instead.
    /// </summary>
    void setRotation()
    {
        if (variableSprite == null)
        {
            transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 36) * 10);
            return;
        }
        if (variableSprite.allowRotation)
            transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 36) * 10);
        else
            transform.localRotation = Quaternion.identity;
    }

    public override void OnMinerCollision()
    {
        // A perfect drill is attempted only while this kill has not yet been reported.
        if (drillable && !alreadyAdded)
            Miner.Instance.tryPerfectDrill(50, labelOffset);

        // Harm is skipped while magic is active, or when a drillable enemy meets real drilling.
        // Those cases fall through to kill reporting below.
        if (!GemSetManager.Instance.noDieMagic)
            if (!drillable || !Miner.Instance.realDrilling)
            {
                // Poison clouds also do no harm while the miner is immune to poison.
                if (!isImuneThisDig[tag] && !(tag == "poisonCloud" && EnergyManagerWithBatteries.Instance.isImuneToPoison))
                {
                    if (useBombShield && EquipmentInventory.Instance.getCachedItemsEffects().bombShiels)
                    {

                        EquipmentInventory.Instance.removeBombShield();
                    }
                    else
                    {
                        // base demage is reduce by artifactsDemages
                        int totalDodge = Mathf.RoundToInt(EnergyDecrease * EquipmentInventory.Instance.getDamageMult(useBombShield,tag));
                        // Example: EnergyDecrease 10 with a multiplier of 0.75 gives 7.5, which
                        // RoundToInt makes 8. A result of 0 shows no damage label but is still
                        // passed on to DecreaseGameEnergy.
                        if(totalDodge > 0)
                        {
                            Miner.Instance.onEnemyCollision(-totalDodge, labelOffset, 1, true);
                        }
                        // demage is decreased by system
                        if (EnergyManagerWithBatteries.Instance.DecreaseGameEnergy(totalDodge, StatisticsName, canSound, true))
                        {
                            // Poison and fire are applied only when DecreaseGameEnergy reports the
                            // hit landed.
                            if (poisonStreange > 0)
                            {
                                EnergyManagerWithBatteries.Instance.setPoisoned(poisonTime, poisonStreange);

                            }
                            if (fireTime > 0)
                            {
                                EnergyManagerWithBatteries.Instance.burn(fireTime, fireDemage);
                            }
                        }

                    }

                    if (canShowLabel)
                        Miner.Instance.onItemCollision(labelName, 0, labelOffset, this.translateCaption);

                    // A single-cell enemy is taken off the grid. A multi-cell one stays in place
                    // and only plays particles.
                    if (!multipleObject)
                    {
                        // Without a mapped cell there is nothing to clear on the grid, so the
                        // object goes straight back to its pool.
                        if (mappedPositions[0].isUndefined)
                        {
                            Debug.LogError("enemy on undefined position: " + name);
                            PoolDestroy();
                        }
                        else
                        {
                            GeneratorParent.DestroyObjectAtMapped(mappedPositions[0], this);
                        }
                    }
                    else
                    {
                        ParticlesPlayer.particlePlayer.playParticles(tag, transform);
                    }

                    // Returning here skips EnemyKilled and the base pickup, so a damaging hit does
                    // not count as a kill.
                    return;
                    // else we do standard effect
                }
            }

        
        // Reached only when harm was skipped.
        if (!alreadyAdded)
        {
            EnemyKilled(StatisticsName);
            alreadyAdded = true;
        }
        base.OnMinerCollision();
    }
   
    /// <summary>
    /// Reports the kill, then runs the base OnMinerCollision rather than a base collect routine.
    /// </summary>
    public override void collectItem()
    {
        if (!alreadyAdded)
        {
            EnemyKilled(StatisticsName);
            alreadyAdded = true;
        }
        base.OnMinerCollision();
    }

    public void KilledByNearmiss()
    {
        if (!alreadyAdded)
        {
            EnemyKilled(StatisticsName);
            alreadyAdded = true;
        }
     
        // Treats mappedPositions[1] as the far corner of the footprint, so at least two mapped
        // positions are needed.
        int row = mappedPositions[0].row;
        int col = mappedPositions[0].col;
        int height = mappedPositions[1].row - row;
        int width = mappedPositions[1].col - col;

        base.OnMinerCollision();
        // set specified effects
        if (tag == "bomb")
        {
            ItemsEffects iee = EquipmentInventory.Instance.getCachedItemsEffects();
            if (iee.clearingBlast)
            {
                // Visits the one-cell ring around the footprint. With width 2 and height 1, x runs
                // from -1 to 2 and y from -1 to 1. That gives 12 cells, minus the 2 inner ones, so
                // 10 are collected.
                for (int x = -1; x < width + 1; x++)
                {
                    for (int y = -1; y < height + 1; y++)
                    {
                        if (x < 0 || x >= width || y < 0 || y >= height)
                            GeneratorParent.collectItemsOnPosition(col + x, row + y);
                    }
                }

            }
            if (iee.pyromatic)
            {
                // also check if there is some bomb inside this range of killed bobm and cause known logic if so
                if (Miner.Instance.gridGenerator.removeEnemyInRange != null)
                {

                    // Runs only when the delegate is assigned. It spans rows row-3 to row+6 and
                    // also marks the near-missed-bomb tutorial flag.
                    Miner.Instance.gridGenerator.removeEnemyInRange( row - 3, row + 6, tag);
                    InGameSerializedSingleton<TutorialProgressManager>.Instance.nearmissedBomb = true;
                }
            }
        }



    }

    /// <summary>
    /// While the drill overlaps a drillable enemy, canStopDrilling is rewritten to 4 on every
    /// physics step.
    /// </summary>
    public virtual void OnTriggerStay(Collider other)
    {
        if(other.tag == "MinerDrill")
        {
            if(drillable)
                Miner.Instance.canStopDrilling = 4;
        }
    }
    

    /// <summary>
    /// For multi-cell objects, leaving the trigger hides the near-miss checker and re-arms kill
    /// reporting for the next contact.
    /// </summary>
    public override void OnTriggerExit(Collider col)
    {
        base.OnTriggerExit(col);

        if (multipleObject)
            if (nearMissChecker != null)
                nearMissChecker.gameObject.SetActive(false);

        if(multipleObject)
            alreadyAdded = false;

    }

}

/// <summary>
/// Extra trigger zone that deals its own damage, using its parent's stats name, drillable flag and
/// label offset. It never removes or kills the parent.
/// </summary>
public class EnemySubCollider : MonoBehaviour
{
    public Enemy parentEnemy;
    public int energyDecrease;
    public int[] energyDecreaseByWorld;

    public float poisonTime;
    public float poisonStreange;
    public float fireDemage;
    public float fireTime;
    bool hasColide;

    Vector3 labelOffset;
    void OnEnable()
    {
        // The heroic offset here is 2, and there is no big-variant doubling. For example,
        // mineBGType 1 in heroic mode reads entry 3, clamped to the array's end.
        if (energyDecreaseByWorld != null && energyDecreaseByWorld.Length > 0)
        {
            int worldIndex = (int)InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineBGType;
            if(InGameSerializedSingleton<MineManager>.Instance.isHeroic)
            {
                worldIndex += 2;
            }
            if (worldIndex >= energyDecreaseByWorld.Length)
                worldIndex = energyDecreaseByWorld.Length - 1;
            energyDecrease = energyDecreaseByWorld[worldIndex];
        }
        hasColide = false;
        // Copies the parent's offset and jitters it on each enable: x moves by -0.3 to 1.7 and z
        // drops by up to 0.3.
        labelOffset = parentEnemy.labelOffset;
        labelOffset.x += UnityEngine.Random.Range(-0.3f, 1.7f);
        labelOffset.z -= UnityEngine.Random.Range(0f, 0.3f);
    }
    public void OnTriggerEnter(Collider other)
    {
        // hasColide blocks repeat damage until the miner leaves the trigger.
        if (!hasColide && other.tag == "Miner")
        {
            hasColide = true;
            ParticlesPlayer.particlePlayer.playParticles(parentEnemy.tag, null);

            if (!GemSetManager.Instance.noDieMagic)
                if (!parentEnemy.drillable || !Miner.Instance.realDrilling)
                {
                    // Immunity is looked up with this sub-collider's own tag, which must be a key
                    // in the table.
                    if (!Enemy.isImuneThisDig[tag])
                    {
                        // base demage is reduce by artifactsDemages
                        int totalDodge = Mathf.RoundToInt(energyDecrease * EquipmentInventory.Instance.getCachedItemsEffects().damageMult);
                        // Uses the plain damageMult from the cached effects, so no bomb shield
                        // applies here.
                        if (totalDodge > 0)
                        {
                            // The label's height is set to the vertical gap between this collider
                            // and the miner.
                            labelOffset.y = transform.position.y - Miner.Instance.cachedTransform.position.y;
                            Miner.Instance.onEnemyCollision(-totalDodge, labelOffset, 0, true);
                        }
                        // demage is decreased by system
                        if (EnergyManagerWithBatteries.Instance.DecreaseGameEnergy(totalDodge, parentEnemy.StatisticsName, true, true))
                        {
                            if (poisonStreange > 0f)
                            {
                                EnergyManagerWithBatteries.Instance.setPoisoned(poisonTime, poisonStreange);

                            }
                            if (fireTime > 0)
                            {
                                EnergyManagerWithBatteries.Instance.burn(fireTime, fireDemage);
                            }
                        }
                    }
                }
        }
    }
    public void OnTriggerExit(Collider other)
    {
        if (hasColide && other.tag == "Miner")
        {
            hasColide = false;
        }
    }
}




/// <summary>
/// Box-like enemy that carries an ingredient, either a fixed named one or a random one, and grants
/// it on collision or collect.
/// </summary>
public class EnemyWithContent : Enemy
{
    /// <summary>
    /// Shared by all boxes and by EnemyWithEffectAndContent. It must be assigned before a box
    /// without itemName starts showing.
    /// </summary>
    public static IngredientObjectGetter ingredient;
    public string itemName = string.Empty;
    public int contentCount = 1;

    public string baseLabel = "Box_with";

    public string emptyString = "EMPTY_BOX";

    InventoryItem item;

    public int baseScore = 30;
    public int bigBaseScore = 50;
    /// <summary>
    /// A fixed itemName keeps the configured label and score. Otherwise a random ingredient sets
    /// the score and builds a "box with" label, or an empty-box label when none comes back.
    /// </summary>
    public override void ShowStarted()
    {
        if (itemName.Length > 0)
        {
            item = ResourcesManager.Instance.getIngredientByName(itemName);
            base.ShowStarted();
        }
        else
        {
            item = ingredient.getRandomIngredient().Value1;



            if (variableSprite != null && variableSprite.useBig)
            {
                takenScore = bigBaseScore;
            }
            else
            {
                takenScore = baseScore;
            }

            if (item != null)
            {
                // The localized baseLabel acts as a format string, with the item's localized name
                // as its argument.
                labelName = string.Format(Language.Get(baseLabel), Language.Get(item.IngameName));
                // Example: a big box (50) holding an item worth 20 gives a takenScore of 70.
                takenScore += item.takenScore;
            }
            else
                labelName = Language.Get(emptyString);
            base.ShowStarted();

        }
    }
    public override void InitialiseObject()
    {
        base.InitialiseObject();
        labelOffset.x += 1.8f;
    }
    public override void OnMinerCollision()
    {

        base.OnMinerCollision();
        // Runs after the base on every collision, including damaging hits where the base returned
        // early. So a box grants its content either way.
        addContent();
    }

    void addContent()
    {
        // Content is granted only while the miner is alive. The count sublabel is shown only for a
        // fixed itemName.
        if (Miner.Instance.IsAlive && item != null)
        {
            InventoryOfItems.Instance.AddSession(item.name, contentCount);
            Miner.Instance.onSpriteDisplay(item.SpriteName, labelOffset);
            if (itemName.Length > 0)
            {
                Miner.Instance.onSublabelShow(contentCount + "x " + Language.Get(item.IngameName), labelOffset, 2, false);
            }
        }
    }

    public override void collectItem()
    {
        base.collectItem();
        addContent();
    }
}


/// <summary>
/// Enemy whose collision triggers a miner effect chosen by effect, with effectParamF passed as its
/// parameter. It then continues with normal enemy handling.
/// </summary>
public class EnemyWithEffect : Enemy
{

    public enum EnemyEffectType { SpeedUp = 0 , changePos = 1 , InverseControl = 2 , Hallucinogen = 3 , SpeedDown = 4 }
    public EnemyEffectType effect;
    public float effectParamF;
    /// <summary>
    /// 0 or 1. It picks the directional sprite, and 0 makes changeColByIce receive true.
    /// </summary>
    int myData;

    public tk2dSprite sprite;
    public int[] spriteIds;
    /// <summary>
    /// Set through setSpecial. Values 1 and 2 force myData to 0 or 1, and 3 forces the generic
    /// sprite. InitialiseObject resets it to 0.
    /// </summary>
    int preset = 0;

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        preset = 0;
    }


    /// <summary>
    /// Example: preset 0 at or left of the minimum used column gives myData 0. A column one past
    /// the maximum used column gives 1. A column between them gets a random 0 or 1.
    /// </summary>
    public override void UpdatePosition(int col, int row)
    {
        base.UpdatePosition(col, row);
        if (effect == EnemyEffectType.changePos)
        {
            if (preset > 0 && preset < 3)
            {
                myData = preset - 1;
            }
            else if (col <= FunSingleton<SizeManagerForGeneratig>.Instance.gridGenerator.minColUsed)
            {
                myData = 0;
            }
            else if (col -1>= FunSingleton<SizeManagerForGeneratig>.Instance.gridGenerator.maxColUsed)
            {
                myData = 1;
            }
            else
            {
                myData = UnityEngine.Random.Range(0, 2);
            }
            DataForMine dfm = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;

            int index = (int)dfm.mineBGType;
            // spriteIds needs at least three entries, and entry 2 is the generic sprite. With no
            // preset, the generic sprite appears when the roll falls below
            // chanceToNonspecifienIcoBlock. A chance of 0.25 shows it about a quarter of the time.
            if (preset == 3)
            {
                sprite.spriteId = spriteIds[2];
            }else if (preset > 0 || dfm.chanceToNonspecifienIcoBlock <= UnityEngine.Random.Range(0f, 1f))
            {
                sprite.spriteId = spriteIds[myData];
            }
            else
            {
                sprite.spriteId = spriteIds[2];
            }


            Vector3 scale = Vector3.one;
            // The sprite is flipped vertically while isUpUpUp is set.
            if (Miner.Instance.isUpUpUp)
                scale.y = -1f;
            sprite.scale = scale;
        }
    }

    /// <summary>
    /// Stored for the next UpdatePosition.
    /// </summary>
    public override void setSpecial(int num)
    {
        preset = num;
    }

    /// <summary>
    /// Every effect is skipped while magic is active. The base is called afterwards in all cases,
    /// so damage and kill handling still run.
    /// </summary>
    public override void OnMinerCollision()
    {
        switch (effect)
        {
            case EnemyEffectType.SpeedUp:
                if (!GemSetManager.Instance.noDieMagic)
                {
                    Miner.Instance.startOil(effectParamF);
                }
                break;
            case EnemyEffectType.changePos:
                if (!GemSetManager.Instance.noDieMagic)
                {
                    Miner.Instance.changeColByIce(myData == 0);
                }
                break;
            case EnemyEffectType.InverseControl:
                if (!GemSetManager.Instance.noDieMagic)
                {
                    Miner.Instance.setInvertedControll(effectParamF);
                }
                break;

            case EnemyEffectType.Hallucinogen:
                if (!GemSetManager.Instance.noDieMagic)
                {
                    Miner.Instance.setHallucinogen(effectParamF);
                }
                break;
            case EnemyEffectType.SpeedDown:
                if (!GemSetManager.Instance.noDieMagic)
                {
                    Miner.Instance.startSlime(effectParamF);
                }
                break;
            default:
                Debug.LogError("NOT IMPLEMENTED EFFECT");
                break;
        }

        base.OnMinerCollision();
    }
}

/// <summary>
/// Effect enemy that may hold an ingredient shown inside it, granting one unit on collision or
/// collect.
/// </summary>
public class EnemyWithEffectAndContent : EnemyWithEffect
{

    InventoryItem item;
    public tk2dSprite itemSprite;
    public override void ShowStarted()
    {
        base.ShowStarted();
        DataForMine dfm = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
        item = null;
        // The roll is 0.001 to 0.999. With chanceToIngredientInIce 0.1, rolls 1 to 99 succeed,
        // which is 99 of 999.
        if (EnemyWithContent.ingredient.canGenerateIce() && ( UnityEngine.Random.Range(1, 1000)*0.001f) < dfm.chanceToIngredientInIce)
            item = EnemyWithContent.ingredient.getRandomIngredientIce();
        if (item != null)
        {
            // The sprite is looked up by the item's sprite name in itemSprite's own collection.
            itemSprite.spriteId = itemSprite.collection.GetSpriteIdByName(item.SpriteName);
            itemSprite.gameObject.SetActive(true) ;
        }
        else
        {
            itemSprite.gameObject.SetActive(false);
        }
        
    }
    void addItem()
    {
        // A sublabel appears only when the item has a non-empty in-game name.
        if (Miner.Instance.IsAlive && item != null)
        {
            InventoryOfItems.Instance.AddSession(item.name, 1);
            Miner.Instance.onSpriteDisplay(item.SpriteName, labelOffset);
            if (item.IngameName.Length > 0)
            {
                Miner.Instance.onSublabelShow(1 + "x " + Language.Get(item.IngameName), labelOffset, 2, false);
            }
        }
    }

    public override void collectItem()
    {
        base.collectItem();
        addItem();
    }

    public override void OnMinerCollision()
    {

        base.OnMinerCollision();
        // Runs after the base on every collision, so the item is granted even on damaging hits.
        addItem();
    }

}
