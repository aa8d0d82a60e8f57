/*
 * Models one owned equipment piece: a base item resolved by name, a quality roughly in 0..1,
 * durability, index-aligned arrays of effect ids and per-effect values, and a derived cost. New
 * items come from setByMyBase, which rolls quality through the static skillCurve (rebuilt by
 * setCurve or setTreasureCurve and keyed by forVal), turns the roll into counts of positive and
 * negative effects, picks effects by weighted roll and then prices the item with updateCost.
 * createFromJson rebuilds an item from string fields, enhance removes or adds one effect, and the
 * getters combine base item stats with effect adjustments.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EquipmentItemData : System.IComparable, System.IComparable<EquipmentItemData>
{
    /// <summary>
    /// Shared by every instance; setByMyBase overwrites it through setCurve or setTreasureCurve and
    /// evaluates it right after building it.
    /// </summary>
    public static AnimationCurve skillCurve;

    public string name = string.Empty;

    /// <summary>
    /// Default only; the constructors and createFromJson replace it with a real durability.
    /// </summary>
    public int Durability = 1;
    public int myCost;
    public float myQuality;
    public bool wasSee;

    public int isShowInSelect;
    /// <summary>
    /// Effect ids, index-aligned with effectsSubvalues; they are used directly as indexes into
    /// ItemsEffects tables, and haveOKeffects accepts only 0..37. Null means the item has no
    /// effects.
    /// </summary>
    public int[] effects;

    /// <summary>
    /// Value for the effect at the same index; the stat getters unbox it as float, and it is null
    /// where the effect carries no value.
    /// </summary>
    public object[] effectsSubvalues;
    public EquipmentItemData.MarketState onMarket;
    public int onlineCost;
    public DateTime marketTime;

    /// <summary>
    /// Set by the generating constructor, otherwise filled lazily by baseItem through a name
    /// lookup.
    /// </summary>
    private InventoryItemEquipment _baseItem;
    /// <summary>
    /// One scratch ItemsEffects shared by all instances and reset on every isGreeded read.
    /// </summary>
    public static ItemsEffects itemEffectCache;

    public string guId = string.Empty;

    public EquipmentItemData()
    {
        name = string.Empty;
    }

    /// <summary>
    /// The base item is stored before setByMyBase runs, so generation does not go through the name
    /// lookup in baseItem.
    /// </summary>
    public EquipmentItemData(InventoryItemEquipment common, EquipmentGenerateType style)
    {
        name = common.name;
        this.Durability = common.MaxDurability;
        this._baseItem = common;

        this.setByMyBase(style);
    }

    /// <summary>
    /// Copies name, durability, cached display name, cost, quality and the effect arrays into new
    /// arrays, while the subvalue objects themselves are shared with the source. Market fields,
    /// guId and the base item reference are not copied, so baseItem resolves again by name.
    /// </summary>
    public EquipmentItemData(EquipmentItemData source)
    {
        name = source.name;
        Durability = source.Durability;
        myCachedName = source.myCachedName;
        myCost = source.myCost;
        myQuality = source.myQuality;
        if (source.effects != null)
        {
            this.effects = new int[source.effects.Length];
            this.effectsSubvalues = new object[source.effects.Length];
            for (int i = 0; i < source.effects.Length; ++i)
            {
                this.effects[i] = source.effects[i];
                this.effectsSubvalues[i] = source.effectsSubvalues[i];
            }
        }
    }

    /// <summary>
    /// Key of the curve currently held in skillCurve: a clamped level delta in -30..30 from
    /// setCurve, or 5000 plus a column index from setTreasureCurve, so the two ranges never
    /// collide; int.MinValue means no curve has been built yet.
    /// </summary>
    public static int forVal = int.MinValue;

    #region generate item functions

    /// <summary>
    /// Keyframe times for setTreasureCurve: each row is one keyframe's position on the roll axis,
    /// and each of the six columns belongs to one treasure chest style, from treasurechestWood to
    /// treasurechestMegaquest.
    /// </summary>
    private static float[][] qualityProbabilities = new float[][]
        {
            new float[]{0.20f, 0.15f, 0.1f, 0.05f, 0.0001f, 0.1f},
            new float[]{0.45f, 0.38f, 0.3f, 0.15f, 0.0002f, 0.3f},
            new float[]{0.84f, 0.7f, 0.63f, 0.52f, 0.14f, 0.63f},
            new float[]{0.94f, 0.9f, 0.85f, 0.77f, 0.3f, 0.85f},
            new float[]{0.99f, 0.95f, 0.9f, 0.85f, 0.6f, 0.9f}
        };

    /// <summary>
    /// Name prefixes by quality band; getNameByParams picks index floor(quality * 5), so 0.5 gives
    /// the empty prefix and both 0.8 and 1.0 give a legendary one. The band width of 1/5 is also
    /// used by Rating and setByMyBase.
    /// </summary>
    public static string[] preffix = new string[] { "Cracked ", "Low quality ", string.Empty, "Superior ", "Legendary ", "Legendary " };

    /// <summary>
    /// Builds the three-key quality curve used for crafting, bent by how far the player level lies
    /// above or below the item requirement.
    /// </summary>
    public static void setCurve(int myLevel, int levelRequirement)
    {
    	// Requirements of 1 or less are lowered by 10, so a level 5 player crafting a level 1 item
    	// counts as 14 levels above.
    	if (levelRequirement <= 1)
    	{
    		levelRequirement -= 10;
    	}
        var deltaLevel = myLevel - levelRequirement;

        // Clamping to -30..30 keeps percent below within 0..1.
        if (deltaLevel < -30)
        {
            deltaLevel = -30;
        }
        if (deltaLevel > 30)
        {
            deltaLevel = 30;
        }

        // A delta equal to the previous build reuses the existing curve.
        if (forVal == deltaLevel)
        {
            return;
        }
        forVal = deltaLevel;

        // Baseline at delta 0: the middle key sits at 0.45, and the four angles in degrees are
        // start-out, middle-in, middle-out and end-in tangents.
        float med = 0.45f;
        float ang1 = 68;
        float ang2 = 0f;
        float ang3 = 46;
        float ang4 = 59;

        // Below the requirement the middle point drops and the angles move linearly; delta -15
        // gives percent 0.5, so med is 0.425, ang1 56.5, ang2 9, ang3 31 and ang4 63.5.
        if (deltaLevel < 0)
        {
            var percent = deltaLevel / -30f;
            med -= 0.05f * percent;
            ang1 -= 23 * percent;
            ang2 += 18 * percent;
            ang3 -= 30 * percent;
            ang4 += 9 * percent;
        }
        else
        {
            // Above the requirement the middle point rises; at delta 30 med is 0.65, ang1 72, ang3
            // 0 and ang4 20, while ang2 stays 0.
            var percent = deltaLevel / 30f;
            med += 0.2f * percent;
            ang1 += 4 * percent;
            ang3 -= 46 * percent;
            ang4 -= 39 * percent;
        }

        // Keyframe takes time, value, in tangent and out tangent; the degree angles become slopes
        // through tan of their radian value, and the curve always runs from (0,0) to (1,1).
        Keyframe[] frames = new Keyframe[]
                               {
                                   new Keyframe(0, 0, 0, Mathf.Tan(ang1 * Mathf.PI / 180)),
                                   new Keyframe(0.5f, med, Mathf.Tan(ang2 * Mathf.PI / 180), Mathf.Tan(ang3 * Mathf.PI / 180)),
                                   new Keyframe(1, 1, Mathf.Tan(ang4 * Mathf.PI / 180), 0)
                               };
        skillCurve = new AnimationCurve(frames);
    }
    
    /// <summary>
    /// Builds the treasure curve from column style - 5 of qualityProbabilities, so
    /// treasurechestWood reads column 0 and treasurechestMegaquest column 5.
    /// </summary>
    public static void setTreasureCurve(EquipmentGenerateType style)
    {
        int i = (int)style - 5;
        if (forVal == 5000 + i)
            return;

        // Maps a roll to quality: at roll qualityProbabilities[0][i] the curve reaches 0.2, then
        // 0.4, 0.6, 0.7 and 0.8 at the next rows, and 0.9 at roll 1; for treasurechestWood a roll
        // of 0.2 gives 0.2 and 0.45 gives 0.4.
        Keyframe[] frames = new Keyframe[]
                               {
                                   new Keyframe(0f, 0f),
                                   new Keyframe(qualityProbabilities[0][i], 0.2f),
                                   new Keyframe(qualityProbabilities[1][i], 0.4f),
                                   new Keyframe(qualityProbabilities[2][i], 0.6f),
                                   new Keyframe(qualityProbabilities[3][i], 0.7f),
                                   new Keyframe(qualityProbabilities[4][i], 0.8f),
                                   new Keyframe(1, 0.9f)
                               };

        skillCurve = new AnimationCurve(frames);
        forVal = 5000 + i;
    }

    /// <summary>
    /// Localizes the base name and prepends the localized quality prefix; a negative quality
    /// returns the bare localized name.
    /// </summary>
    public static string getNameByParams(string baseName, float itemQuality)
    {
        baseName = Language.Get(baseName);

        if (itemQuality < 0)
        {
            return baseName;
        }

        string nameModifier = preffix[Mathf.FloorToInt(itemQuality * (preffix.Length - 1))];
        // After a non-empty prefix the first letter of the base name is lowercased, so "Superior "
        // and "Sword" give "Superior sword", unless the second character is uppercase, in which
        // case the name is appended unchanged.
        if (nameModifier != string.Empty)
        {
            if (char.IsUpper(baseName, 1))
            {
                nameModifier = Language.Get(nameModifier) + baseName;
            }
            else
            {
                nameModifier = Language.Get(nameModifier) + char.ToLower(baseName[0]) + baseName.Substring(1);
            }
        }
        else
            nameModifier = baseName;

        return nameModifier;
    }

    public static string healthSpriteName = "menu-health-ico";
    public static string magicSpriteName = "menu-skill-magic-ico";

    #endregion

    #region getters

    /// <summary>
    /// int.MinValue marks an empty cache; the getters treat anything below -100 as unset, so real
    /// modifiers have to stay above -100.
    /// </summary>
    private int myCachedMagic = int.MinValue;
    private int myCachedHealth = int.MinValue;

    /// <summary>
    /// Base magic modifier plus, on legendary items, the computeAdd bonus when magic is strictly
    /// the larger base stat; computed once and kept until clearCacher.
    /// </summary>
    public int myMagic
    {
        get
        {
            if (myCachedMagic < -100)
            {
                myCachedMagic = this.baseItem.MagicModifier;
                if (this.isLegendary)
                {
                    if (this.baseItem.HealthModifier < this.baseItem.MagicModifier)
                    {
                        this.myCachedMagic += computeAdd(myCachedMagic);
                    }
                }
            }
            return myCachedMagic;
        }
    }

    /// <summary>
    /// Health counterpart of myMagic; on a tie the legendary bonus goes to health, so only one of
    /// the two stats gets it. A legendary item with base health 25 and magic 10 reads myHealth 30
    /// and myMagic 10.
    /// </summary>
    public int myHealth
    {
        get
        {
            if (myCachedHealth < -100)
            {
                myCachedHealth = this.baseItem.HealthModifier;
                if (this.isLegendary)
                {
                    if (this.baseItem.HealthModifier >= this.baseItem.MagicModifier)
                    {
                        this.myCachedHealth += computeAdd(myCachedHealth);
                    }
                }
            }
            return myCachedHealth;
        }
    }

    /// <summary>
    /// Resets both caches so the next read recomputes from the base item and the current quality.
    /// </summary>
    public void clearCacher()
    {
        myCachedMagic = myCachedHealth = int.MinValue;
    }

    /// <summary>
    /// Quality strictly above 0.8; the top band of setByMyBase stores 0.9.
    /// </summary>
    public bool isLegendary
    {
        get
        {
            return myQuality > 0.8;
        }
    }

    /// <summary>
    /// An effect with id 8 blocks destruction; no effects, or only other ids, allow it.
    /// </summary>
    public bool canDestruct()
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                if (effects[i] == 8)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Resolves the base item by name on first use; a failed lookup leaves it null and is tried
    /// again on the next access, which createFromJson relies on to reject unknown names.
    /// </summary>
    public InventoryItemEquipment baseItem
    {
        get
        {
            if (this._baseItem == null)
            {
				this._baseItem = ResourcesManager.Instance.getEquipmentByName(this.name);
            }
            return this._baseItem;
        }
    }

    private string myCachedName = string.Empty;

    /// <summary>
    /// An empty string means not computed yet; enhance clears it so the prefix follows the new
    /// quality.
    /// </summary>
    public string IngameName
    {
        get
        {
            if (myCachedName == string.Empty)
            {
                myCachedName = getNameByParams(this.baseItem.IngameName, myQuality);
            }
            return this.myCachedName;
        }
    }

    public EquipmentInventory.CATEGORIES Category
    {
        get
        {
            return this.baseItem.Category;
        }
    }

    public string SpriteName
    {
        get
        {
            return this.baseItem.SpriteName;
        }
    }

    /// <summary>
    /// Counts 0.2-wide steps from 0 that do not exceed quality: 0.5 gives 3 (0, 0.2, 0.4), 0 gives
    /// 1, and a negative quality gives 0.
    /// </summary>
    public int Rating
    {
        get
        {
            int rating = 0;
            float val = 0;
            while (val < 1.0f && val <= myQuality)
            {
                ++rating;
                val += 1.0f / (preffix.Length - 1);
            }
            return rating;
        }
    }

    /// <summary>
    /// True when there are no effects or every id lies in 0..37, the same bound createFromJson and
    /// setByMyBase check.
    /// </summary>
    public bool haveOKeffects
    {
        get
        {
            if (this.effects == null)
                return true;

            for (int index = 0; index < this.effects.Length; ++index)
            {
                if (this.effects[index] < 0 || this.effects[index] >= 38)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public string Description
    {
        get
        {
            return this.baseItem.Description;
        }
    }

    public int LevelLimit
    {
        get
        {
            return this.baseItem.LevelLimit;
        }
    }

    /// <summary>
    /// Base maximum plus the truncated value of each effect 19 whose subvalue is a boxed float; a
    /// base of 100 with one effect 19 of 12.7 gives 112.
    /// </summary>
    public int MaxDurability
    {
        get
        {
            int val = this.baseItem.MaxDurability;
            if (effects != null)
            {
                for (int i = 0; i < effects.Length; ++i)
                {
                    if (effects[i] == 19)
                    {
                        if (effectsSubvalues[i] != null && effectsSubvalues[i] is float)
                        {
                            val += (int)(float)effectsSubvalues[i];
                        }
                    }
                }
            }
            return val;
        }
    }

    /// <summary>
    /// Cached magic plus the values of effect 25, minus the values of effect 6; those subvalues are
    /// unboxed as float, so they have to hold floats.
    /// </summary>
    public int MagicModifier
    {
        get
        {
            int adding = 0;
            if (effects != null)
            {
                for (int i = 0; i < effects.Length; ++i)
                {
                    if (effects[i] == 25)
                    {
                        adding += (int)(float)effectsSubvalues[i];
                    }

                    if (effects[i] == 6)
                    {
                        adding -= (int)(float)effectsSubvalues[i];
                    }
                }
            }

            return myMagic + adding;
        }
    }

    /// <summary>
    /// Same pattern for health: effect 23 adds and effect 22 subtracts.
    /// </summary>
    public int HealthModifier
    {
        get
        {
            int adding = 0;
            if (effects != null)
            {
                for (int i = 0; i < effects.Length; ++i)
                {
                    if (effects[i] == 23)
                    {
                        adding += (int)(float)effectsSubvalues[i];
                    }

                    if (effects[i] == 22)
                    {
                        adding -= (int)(float)effectsSubvalues[i];
                    }
                }
            }

            return myHealth + adding;
        }
    }

    /// <summary>
    /// A zero or negative stored cost is raised to 1 and written back, so an item that was never
    /// priced still reads as costing 1.
    /// </summary>
    public int cost
    {
        get
        {
            if (myCost <= 0)
            {
                myCost = 1;
            }
            return this.myCost;
        }
    }

    public int repairCoisn
    {
        get
        {
            return this.baseItem.repairCoins;
        }
    }

    public int repaiCost
    {
        get
        {
            return this.baseItem.repairCost;
        }
    }

    /// <summary>
    /// Total including effect adjustments; CompareTo sorts on this.
    /// </summary>
    public int skillSum
    {
        get
        {
            return this.MagicModifier + this.HealthModifier;
        }
    }

    public int skillSumWithoutEffects
    {
        get
        {
            return this.myMagic + this.myHealth;
        }
    }

    public int coinsToUpgrade
    {
        get
        {
            return this.baseItem.enhanceCoins;
        }
    }

    public int magicDustToUpgrade
    {
        get
        {
            return this.baseItem.commonMagicDust;
        }
    }

    /// <summary>
    /// Replays each effect's prestartUpdate, in order, into the shared scratch ItemsEffects and
    /// stops at the first one that sets isGreed.
    /// </summary>
    public bool isGreeded
    {
        get
        {
            if (this.effects != null)
            {
                if (itemEffectCache == null)
                {
                    itemEffectCache = new ItemsEffects();
                }
                itemEffectCache.reset();
                for (int i = 0; i < this.effects.Length; ++i)
                {
                    ItemsEffects.prestartUpdate[this.effects[i]](itemEffectCache, this.effectsSubvalues[i]);
                    if (itemEffectCache.isGreed)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    #endregion

    #region priority


    /// <summary>
    /// Anything that is not an EquipmentItemData compares as -1, which puts this item before it.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is EquipmentItemData)
        {
            return this.CompareTo(obj as EquipmentItemData);
        }
        return -1;
    }


    /// <summary>
    /// Sort order: category ascending, then higher skillSum, higher level limit and higher Rating
    /// first, then localized base name ascending, higher quality, higher durability, and finally
    /// display name ascending.
    /// </summary>
    public int CompareTo(EquipmentItemData y)
    {
        int res = this.Category.CompareTo(y.Category);
        if (res == 0)
        {
            res = -this.skillSum.CompareTo(y.skillSum);
            if (res == 0)
            {
                res = -this.LevelLimit.CompareTo(y.LevelLimit);
                if (res == 0)
                {
                    res = -this.Rating.CompareTo(y.Rating);
                    if (res == 0)
                    {
                        res = Language.Get(this.baseItem.IngameName).CompareTo(Language.Get(y.baseItem.IngameName));
                        if (res == 0)
                        {
                            res = -this.myQuality.CompareTo(y.myQuality);
                            if (res == 0)
                            {
                                res = -this.Durability.CompareTo(y.Durability);
                                if (res == 0)
                                {
                                    res = this.IngameName.CompareTo(y.IngameName);
                                }
                            }
                        }
                    }
                }
            }
        }

        return res;
    }

    #endregion

    /// <summary>
    /// Price is BuyPrice × (product of (1 − costChange) over negative effects + sum of costChange
    /// over positive effects, plus 1.5 when quality exceeds 0.8), rounded up. BuyPrice 100 with one
    /// positive of 0.3, one negative of 0.2 and quality 0.9 gives ceil(80 + 180) = 260; with no
    /// effects the price stays at BuyPrice.
    /// </summary>
    private void updateCost()
    {
        this.myCost = this.baseItem.BuyPrice;
        float posCost = 0f;
        float negCost = 1f;
        for (int i = 0; this.effects != null && i < this.effects.Length; ++i)
        {
            float multiplier = ItemsEffects.costChange[this.effects[i]];
            // add cost
            if (ItemsEffects.isPositive[this.effects[i]])
            {
                posCost += multiplier;
            }
            else
            { 
                negCost *= 1f - multiplier;
            }
        }

        if (myQuality > 0.8f)
        {
            posCost += 1.5f;
        }

        this.myCost = Mathf.CeilToInt(this.myCost * negCost + this.myCost * posCost);
    }

    public enum MarketState
    {
        Local,
        OnMarket,
        ReturnedSell,
        ReturnedNoSell,
        ReturnStillOnMarket
    }

    #region create object

    /// <summary>
    /// Rebuilds an item from a dictionary of string values; returns null when baseItem or quality
    /// is missing or unparseable, and when the base item is unknown unless forceCreate is set.
    /// </summary>
    public static EquipmentItemData createFromJson(Dictionary<string, object> dict, bool checkEffects = true, bool forceCreate = false)
    {
        EquipmentItemData res = new EquipmentItemData();

        // check baseItem
        if (dict.ContainsKey("baseItem") && dict["baseItem"] is string)
        {
            res.name = dict["baseItem"] as string;
            if (res.baseItem == null && !forceCreate)
            {
                return null;
            }
        }
        else
        {
            return null;
        }

        // check quality
        if (dict.ContainsKey("quality") && dict["quality"] is string)
        {
            if (!float.TryParse(dict["quality"] as string, out res.myQuality))
            {
                return null;
            }
        }
        else
        {
            return null;
        }
        // A quality above 1 is reset to the neutral 0.5 instead of rejecting the item.
        if (res.myQuality > 1f)
        {
            res.myQuality = 0.5f;
        }
        // Cleared when any parsed id falls outside 0..37; the cost is then not computed and stays
        // 0, which the cost getter reports as 1.
        bool okEffects = true;

        // check Effects
        if (checkEffects)
        {
            int count = 0;
            List<int> effectsList = new List<int>(3);
            List<object> effectsValuesList = new List<object>(3);

            // The loop runs only while the previous index was accepted, so effect1Id, effect2Id
            // and so on are read in order; a missing, empty or unparseable key, or a negative id
            // without forceCreate, ends the list.
            for (int i = 1; i == (count + 1); ++i)
            {
                string key = string.Format("effect{0}Id", i);
                if (dict.ContainsKey(key) && dict[key] is string)
                {
                    var temp = (string)dict[key];

                    if (temp.Length > 0)
                    {
                        int effect = 0;
                        if (int.TryParse(temp, out effect))
                        {
                            bool isEffect = effect >= 0 && effect < 38;
                            okEffects = okEffects && isEffect;
                            if (forceCreate || isEffect)
                            {
                                System.Object effectValObj = null;
                                if (isEffect)
                                {
                                    // Probing with zero arguments tells whether this effect
                                    // carries a value and of which type.
                                    effectValObj = ItemsEffects.getEffectObject[effect](0, 0);
                                }

                                // Effects with a value, and any out-of-range id under forceCreate,
                                // need a float in effectNParams; a missing or unparseable entry,
                                // or a value type other than float, rejects the whole item.
                                if (effectValObj != null || (forceCreate && !isEffect))
                                {
                                    key = string.Format("effect{0}Params", i);
                                    if (dict.ContainsKey(key) && dict[key] is string)
                                    {
                                        if (effectValObj is float || (forceCreate && !isEffect))
                                        {
                                            float value = 0f;
                                            if (!float.TryParse((string)dict[key], out value))
                                            {
                                                return null;
                                            }
                                            effectsValuesList.Add(value);
                                        }
                                        else
                                        {
                                            return null;
                                        }
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    // A valueless effect gets a null subvalue so both lists stay
                                    // index-aligned.
                                    effectsValuesList.Add(null);
                                }
                                ++count;
                                effectsList.Add(effect);
                            }
                            else if (effect >= 38)
                            { // incorrect!!!
                                // Without forceCreate an id of 38 or more rejects the item, while
                                // a negative id only stops the reading.
                                return null;
                            }
                        }
                    }
                }
            }

            if (count > 0)
            {
                res.effects = new int[count];
                res.effectsSubvalues = new object[count];
                for (int i = 0; i < count; ++i)
                {
                    res.effects[i] = effectsList[i];
                    res.effectsSubvalues[i] = effectsValuesList[i];
                }
            }
        }

        // Priced only with valid ids and a resolved base item, because updateCost indexes
        // ItemsEffects tables by id and reads BuyPrice.
        if (okEffects && res.baseItem != null)
        {
            res.updateCost();
        }

        // A missing or unparseable durability falls back to the effect-adjusted MaxDurability, or
        // to 1 without a base item.
        if (!dict.ContainsKey("durability") || !(dict["durability"] is string) || !int.TryParse(dict["durability"] as string, out res.Durability))
        {
            if (res.baseItem != null)
            {
                res.Durability = res.MaxDurability;
            }
            else
            {
                res.Durability = 1;
            }
        }

        return res;
    }

    /// <summary>
    /// Legendary stat bonus: 20% of the stat rounded, at least 2; 25 gives 5 and 7 gives 2.
    /// </summary>
    public static int computeAdd(int skill)
    {
        var add = Mathf.RoundToInt(skill * 0.2f);
        if (add < 2)
            add = 2;
        return add;
    }

    /// <summary>
    /// Rolls a quality for the style, converts it to effect counts and a stored band quality,
    /// places the base item's default effect first, fills the remaining slots by weighted rolls and
    /// prices the item last.
    /// </summary>
    public void setByMyBase(EquipmentGenerateType style)
    {
        // Styles below byCrafting skip the roll and start from 0.5.
        float itemQuality = 0.5f;
        if ((int)style >= (int)EquipmentGenerateType.byCrafting)
        {
            const int maxLvl = 1001;
            var maxLvlFloat = (float)(maxLvl - 1);
            
			AttributeManager.Instance.setMinerAttributesForStartGame();
			
            // Treasure chest styles use the stepped curve and byCrafting the level-based one; both
            // write the shared skillCurve that is evaluated just below.
            if ((int)style >= (int)EquipmentGenerateType.treasurechestWood)
            {
                setTreasureCurve(style);
            }
            else
            {
				setCurve(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel, this.baseItem.LevelLimit);
			}
            
            // The integer Range excludes its maximum, so val runs from 0 to 1 in steps of 0.001.
            var val = UnityEngine.Random.Range(0, maxLvl) / maxLvlFloat;

            itemQuality = skillCurve.Evaluate(val);
        }

        // These styles force a fixed roll: 0.65 lands in the one-positive band, 0.72 in the
        // two-positive band just above it, and 1 in the top band.
        if (style == EquipmentGenerateType.byFirstCrafting)
        {
            itemQuality = 0.65f;
        }
        else if (style == EquipmentGenerateType.betterSuperior)
        {
            itemQuality = 0.72f;
        }
        else if (style == EquipmentGenerateType.forceLegendary)
        {
            itemQuality = 1f;
        }

        if (itemQuality > 1f) 
        {
            itemQuality = 1f;
        }

        // Bands of width 0.2: below 0.2 gives two negative effects and quality 0.1, 0.2–0.4 one
        // negative and 0.3, 0.4–0.6 no effects and 0.5, 0.6–0.7 one positive and 0.65, 0.7–0.8 two
        // positives and 0.7, and 0.8 or more two positives and 0.9.
        var preffixensLenth = (EquipmentItemData.preffix.Length - 1);
        float value1 = 1.00f / preffixensLenth;
        var preffixIndex = value1;
        int positiveCount = 0;

        int negativeCount = 0;
        float quality = 0.5f;

        if (itemQuality < preffixIndex)
        {
            ++negativeCount;
            quality -= 0.2f;
        }
        preffixIndex += value1;
        if (itemQuality < preffixIndex)
        {
            ++negativeCount;
            quality -= 0.2f;
        }
        preffixIndex += value1;

        if (itemQuality > preffixIndex)
        {
            preffixIndex += value1;
            if (itemQuality < preffixIndex)
            {
                quality = 0.65f;
                ++positiveCount;
                if (itemQuality > preffixIndex - value1 * 0.5f)
                {
                    quality = 0.7f;
                    ++positiveCount;
                }
            }
            else
            {
                positiveCount = 2;
                quality = 0.9f;
            }
        }

        // if base effect
        if (this.baseItem.defaultEffect >= 0 && this.baseItem.defaultEffect < 38)
        {
            if (ItemsEffects.isPositive[this.baseItem.defaultEffect])
            {
                if (positiveCount < 1)
                {
                    ++positiveCount;
                    if (negativeCount > 0)
                    {
                        negativeCount = 1;
                        quality = 0.5f;
                    }
                    else
                    {
                        quality = 0.65f;
                    }
                }
            }
            else
            {
                if (negativeCount < 1)
                {
                    ++negativeCount;
                    if (positiveCount > 0)
                    {
                        positiveCount = 1;
                        quality = 0.5f;
                    }
                    else
                    {
                        quality = 0.3f;
                    }
                }
            }
        }

        // The stored quality is the band value, not the raw roll, so names, Rating and isLegendary
        // follow the band.
        this.myQuality = quality;
    	
        this.Durability = this.baseItem.MaxDurability;

        myCachedName = getNameByParams(this.baseItem.IngameName, myQuality);

        if (positiveCount + negativeCount > 0)
        {
            this.effects = new int[positiveCount + negativeCount];
            this.effectsSubvalues = new object[positiveCount + negativeCount];

            int lastIndex = -1;
            int nextEffect = -1;

            // The default effect takes slot 0 with a random strength of 0.01..1.00 and uses up one
            // count of its sign; nextEffect then carries the last chosen id into each
            // getAllTypeEffect call.
            if (this.baseItem.defaultEffect >= 0 && this.baseItem.defaultEffect < 38)
            {
                nextEffect = this.baseItem.defaultEffect;
                if (ItemsEffects.isPositive[nextEffect])
                {
                    this.effects[++lastIndex] = nextEffect;
                    this.effectsSubvalues[lastIndex] =
                        ItemsEffects.getEffectObject[nextEffect](
                            UnityEngine.Random.Range(1, 101) / 100f, this.baseItem.LevelLimit);
                    --positiveCount;
                }
                else
                {
                    this.effects[++lastIndex] = nextEffect;
                    this.effectsSubvalues[lastIndex] =
                        ItemsEffects.getEffectObject[nextEffect](
                            UnityEngine.Random.Range(1, 101) / 100f, this.baseItem.LevelLimit);
                    --negativeCount;
                }
            }

            for (int i = 0; i < positiveCount; ++i)
            {
                // get list of effects
                // roll select effect
                // save effect and subvalue
                var effectList = ItemsEffects.getAllTypeEffect(this.baseItem.LevelLimit, true, nextEffect, -1, (int)this.Category, myQuality);

                if (effectList.Count > 0)
                {
                    // Value2 is read as ascending running totals: select falls in [0, last total),
                    // and the walk stops at the first entry whose total exceeds select, so totals
                    // 10, 25, 40 with select 12 choose the second entry.
                    var select = UnityEngine.Random.Range(0, effectList[effectList.Count - 1].Value2);
                    nextEffect = effectList[0].Value1;
                    for (int j = 0; j < effectList.Count - 1 && effectList[j].Value2 <= select; ++j)
                    {
                        nextEffect = effectList[j + 1].Value1;
                    }
                    this.effects[++lastIndex] = nextEffect;
                    this.effectsSubvalues[lastIndex] = ItemsEffects.getEffectObject[nextEffect](UnityEngine.Random.Range(1, 101) / 100f,
                        this.baseItem.LevelLimit);
                    // Effect 19 raises the maximum in MaxDurability, so current durability is
                    // raised by the same amount and the new item stays full.
                    if (nextEffect == 19)
                    {
                        this.Durability += (int)(float)effectsSubvalues[lastIndex];
                    }
                }
                else
                {
                    // error, cant generate
                    --positiveCount;
                    // An empty candidate list drops this slot: the count is lowered, --i retries
                    // the same index against the smaller count, and the arrays shrink to the
                    // filled slots plus what is still to be rolled.
                    --i;
                    if (lastIndex < 0)
                    {
                        if (positiveCount + negativeCount > 0)
                        {
                            this.effects = new int[positiveCount + negativeCount];
                            this.effectsSubvalues = new object[positiveCount + negativeCount];
                        }
                        else
                        {
                            this.effects = null;
                            this.effectsSubvalues = null;
                        }
                    }
                    else
                    {
                        int[] tempEffects = this.effects;
                        object[] tempSubValues = this.effectsSubvalues;
                        // Size is filled slots (lastIndex - i after the decrement) plus remaining
                        // positives plus all negatives; with only the default filled (lastIndex 0,
                        // i -1) and no counts left, the arrays shrink to 1.
                        this.effects = new int[lastIndex - i + positiveCount + negativeCount];
                        this.effectsSubvalues = new object[lastIndex - i + positiveCount + negativeCount];
                        for (int db = 0; db <= lastIndex; ++db)
                        {
                            this.effects[db] = tempEffects[db];
                            this.effectsSubvalues[db] = tempSubValues[db];
                        }
                    }
                }
            }

            // Negatives are rolled after positives with the same weighted pick, passing false for
            // the sign.
            for (int i = 0; i < negativeCount; ++i)
            {
                // get list of effects
                // roll select effect
                // save effect and subvalue
                var effectList = ItemsEffects.getAllTypeEffect(this.baseItem.LevelLimit, false, nextEffect, -1, (int)this.Category, myQuality);

                if (effectList.Count > 0)
                {
                    var select = UnityEngine.Random.Range(0, effectList[effectList.Count - 1].Value2);
                    nextEffect = effectList[0].Value1;
                    for (int j = 0; j < effectList.Count - 1 && effectList[j].Value2 <= select; ++j)
                    {
                        nextEffect = effectList[j + 1].Value1;
                    }
                    this.effects[++lastIndex] = nextEffect;
                    this.effectsSubvalues[lastIndex] = ItemsEffects.getEffectObject[nextEffect](UnityEngine.Random.Range(1, 101) / 100f,
                        this.baseItem.LevelLimit);
                }
                else
                {
                    // error, cant generate
                    --negativeCount;
                    --i;
                    if (lastIndex < 0)
                    {
                        if (positiveCount + negativeCount > 0)
                        {
                            this.effects = new int[positiveCount + negativeCount];
                            this.effectsSubvalues = new object[positiveCount + negativeCount];
                        }
                        else
                        {
                            this.effects = null;
                            this.effectsSubvalues = null;
                        }
                    }
                    else
                    {
                        int[] tempEffects = this.effects;
                        object[] tempSubValues = this.effectsSubvalues;
                        // The positives are complete at this point, so the size counts only the
                        // filled slots and the remaining negatives.
                        this.effects = new int[lastIndex - i + negativeCount];
                        this.effectsSubvalues = new object[lastIndex - i + negativeCount];
                        for (int db = 0; db <= lastIndex; ++db)
                        {
                            this.effects[db] = tempEffects[db];
                            this.effectsSubvalues[db] = tempSubValues[db];
                        }
                    }
                }
            }
        }
        else
        {
            this.effects = null;
            this.effectsSubvalues = null;
        }

        // Priced last so the cost includes every placed effect and the band quality.
        updateCost();
    }

    #endregion

    /// <summary>
    /// Matches enhance: true with no effects, with any negative effect (one can be removed), or
    /// with fewer than 3 positive effects (one can be added).
    /// </summary>
    public bool canEnhance()
    {
        if (this.effects != null)
        {
            int positiveCount = 0; // bonus
            for (int i = 0; i < this.effects.Length; ++i)
            {
                if (ItemsEffects.isPositive[this.effects[i]])
                {
                    ++positiveCount;
                }
                else
                {
                    return true;
                }
            }
            return positiveCount < 3;
        }

        return true;
    }

    /// <summary>
    /// Returns (added, effect id, subvalue): true with the new effect, false with the removed
    /// negative effect, or false with -1 and null when nothing changed.
    /// </summary>
    public Tuple<bool, int, object> enhance()
    {
        int negativeCount = 0;
        int positiveCount = 0;
        if (this.effects != null)
        {
            for (int i = 0; i < this.effects.Length; ++i)
            {
                if (ItemsEffects.isPositive[this.effects[i]])
                {
                    ++positiveCount;
                }
                else
                {
                    ++negativeCount;
                }
            }
        }

        bool removeNegative = negativeCount > 0;

        // A lone negative effect is removed only on a coin flip; otherwise a positive effect is
        // added beside it.
        if (negativeCount == 1 && positiveCount == 0)
        {
            removeNegative = UnityEngine.Random.Range(0, 2) == 0;
        }

        if (removeNegative)
        {
            // get negative effect random
            var selectEffect = UnityEngine.Random.Range(0, negativeCount);

            for (int i = 0; i < this.effects.Length; ++i)
            {
                if (!ItemsEffects.isPositive[this.effects[i]])
                {
                    --selectEffect;
                    if (selectEffect == -1)
                    {
                        // remove this
                        int[] temp = new int[this.effects.Length - 1];
                        object[] tempVal = new object[temp.Length];
                        for (int j = 0; j < i; ++j)
                        {
                            temp[j] = this.effects[j];
                            tempVal[j] = this.effectsSubvalues[j];
                        }
                        for (int j = i + 1; j < this.effects.Length; ++j)
                        {
                            temp[j - 1] = this.effects[j];
                            tempVal[j - 1] = this.effectsSubvalues[j];
                        }

                        var res = new Tuple<bool, int, object>(false, this.effects[i], this.effectsSubvalues[i]);
                        this.effects = temp;
                        this.effectsSubvalues = tempVal;
                        // Removal raises quality by 0.2 below 0.5 and by 0.15 otherwise, so 0.3
                        // becomes 0.5 and 0.5 becomes 0.65.
                        if (this.myQuality < 0.5f)
                        {
                            this.myQuality += 0.2f;
                        }
                        else
                        {
                            this.myQuality += 0.15f;
                        }

                        updateCost();

                        myCachedName = string.Empty;

                        // remove negative
                        return res;
                    }
                }
            }
        }
        else if (positiveCount + negativeCount < 3)
        { // if can add new effect
            // The first two existing ids go to getAllTypeEffect together with the level limit,
            // category and quality.
            int include1 = -1;
            int include2 = -1;
            int[] temp = new int[positiveCount + negativeCount + 1];
            object[] tempVal = new object[temp.Length];
            if (this.effects != null)
            {
                if (this.effects.Length > 0)
                {
                    include1 = effects[0];
                }
                if (this.effects.Length > 1)
                {
                    include2 = effects[1];
                }

                for (int i = 0; i < this.effects.Length; ++i)
                {
                    temp[i] = this.effects[i];
                    tempVal[i] = this.effectsSubvalues[i];
                }
            }

            var effectList = ItemsEffects.getAllTypeEffect(this.baseItem.LevelLimit, true, include1, include2, (int)this.Category, myQuality);
            if (effectList.Count > 0)
            {
                var select = UnityEngine.Random.Range(0, effectList[effectList.Count - 1].Value2);
                var newEffect = effectList[0].Value1;
                for (int j = 0; j < effectList.Count - 1 && effectList[j].Value2 <= select; ++j)
                {
                    newEffect = effectList[j + 1].Value1;
                }
                temp[temp.Length - 1] = newEffect;
                tempVal[temp.Length - 1] = ItemsEffects.getEffectObject[newEffect](UnityEngine.Random.Range(1, 101) / 100f,
                    this.baseItem.LevelLimit);
                if (newEffect == 19)
                {
                    this.Durability += (int)(float)tempVal[temp.Length - 1];
                }
                this.effects = temp;
                this.effectsSubvalues = tempVal;
                // Adding raises quality by 0.05 above 0.5 and by 0.15 otherwise, so 0.3 becomes
                // 0.45 and 0.65 becomes 0.7.
                if (this.myQuality > 0.5f)
                {
                    this.myQuality += 0.05f;
                }
                else
                {
                    this.myQuality += 0.15f;
                }

                myCachedName = string.Empty;

                updateCost();

                return new Tuple<bool, int, object>(true, this.effects[this.effects.Length - 1], this.effectsSubvalues[this.effects.Length - 1]);
            }
        }

        // Reached when no slot was free or no candidate effect exists; cost and name are refreshed
        // anyway.
        myCachedName = string.Empty;

        updateCost();

        return new Tuple<bool, int, object>(false, -1, null);
    }

    /// <summary>
    /// Formats the name, the level limit in parentheses, the quality, and each effect id with its
    /// sign.
    /// </summary>
    public override string ToString()
    {
        StringBuilder st = new StringBuilder();
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                st.AppendFormat("({0}({1}) ) ", effects[i], ItemsEffects.isPositive[effects[i]] ? "+" : "-");
            }
        }
        return string.Format("{0}({3}) - {1} - {2}", this.name, this.myQuality, st, this.LevelLimit);
    }
    

    /// <summary>
    /// setByMyBase compares these by integer value: byCrafting and later roll a quality, and
    /// treasurechestWood and later use the treasure curve with column value - 5, so both the order
    /// and the values have to stay as they are.
    /// </summary>
    public enum EquipmentGenerateType
    {
        basicItem,
        forceLegendary,
        byFirstCrafting,
        betterSuperior,
        byCrafting,
        treasurechestWood,
        treasurechestBronze,
        treasurechestSilver,
        treasurechestGold,
        treasurechestCrystals,
        treasurechestMegaquest
    }
}
