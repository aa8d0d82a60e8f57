/*
 * Holds a serializable copy of a mine's tuning values so they can be stored as text and written
 * back into a DataForMine. The constructor takes a snapshot of a DataForMine. loadAndUse and
 * saveAndUse deserialize text through GameSaver and pass the result to updateMineDataByMe, which
 * overwrites the mine's fields. Files are kept under persistentDataPath/EventMines, one per name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class MineSerializedSetter
{
    //basic parameters
    public int startSize;
    /// <summary>
    /// Lists from DataForMine are held as arrays here and turned back into new lists on apply.
    /// </summary>
    public int[] addAfterMeters;
    public float startMult;
    public float speedupMult;
    public float speedupEach;

    //types of shapes allowed to generate
    public DataForMine.DataAllowedToGenerate[] goodShapes;
    public DataForMine.DataAllowedToGenerate[] badShapes;
    public DataForMine.DataAllowedToGenerate[] easyShapes;
    public DataForMine.DataAllowedToGenerate[] hardShapes;
    public DataForMine.GeneratorConfigs[] configs;

    public DataForMine.ChangeOnDistance[] offlineLeaderboards;

    public int world; // determine the mineType and mineBGType - which theme to load

    //messures how often a chest occur
    public int[] chestChance;
    //and how deep you need to dig to start generate one of them
    public int[] chestDepth;

    //probability points to say, which type of shape to generate
    public int emptyMagicProbability;
    public int magicProbability, goodProbability, easyProbability, hardProbability, badProbability, ingredientProbability, drilledIngredientProbability;

    //even easier to toggle is which several enemies appear here
    public int bigEnemys;

    //ice > ingredients > free mana potions
    public float chanceToNonspecifienIcoBlock, chanceIngredientInIce;
    public int drilledIngredientLimit;
    public bool allowHealthPotions;

    public int specialCoinChance;
    public string[] specialrecipeNames;

    public MineSerializedSetter() { }
    /// <summary>
    /// List fields are copied into new arrays, while the treasure chest arrays are assigned
    /// directly and stay shared with the source.
    /// </summary>
    public MineSerializedSetter(DataForMine source)
    {
        this.startSize = source.baseLineCoun;
        this.addAfterMeters = source.addLineAfterMeters.ToArray();
        this.startMult = source.startSpeed;
        this.speedupEach = source.acceleratePer;
        this.speedupMult = source.accelerateValue;

        this.goodShapes = source.goodShapes.ToArray();
        this.badShapes = source.badShapes.ToArray();
        this.hardShapes = source.hardShapes.ToArray();
        this.easyShapes = source.easyShapes.ToArray();
        this.configs = source.configs.ToArray();

        // The background enum is stored as its number; updateMineDataByMe derives the world image
        // from it as well.
        this.world = (int)source.mineBGType;

        this.chestChance = source.treasureChestProbabilities;
        this.chestDepth = source.treasureChestDepth;

        this.specialrecipeNames = source.specialRecipesAvailable.ToArray();

        this.magicProbability = source.magicProbability;
        this.goodProbability = source.goodProbability;
        this.easyProbability = source.easyProbability;
        this.hardProbability = source.hardProbability;
        this.badProbability = source.badProbability;
        this.ingredientProbability = source.ingredientProbability;
        this.emptyMagicProbability = source.emptyMagicProbability;

        this.drilledIngredientLimit = source.drilledIngredientLimit;
        this.drilledIngredientProbability = source.drilledIngredientProbability;

        // Packs the enemy toggles into a bit mask with bit i for entry i, so [true,false,true]
        // gives 1+4 = 5.
        this.bigEnemys = 0;
        for (int i = 0; i < source.bigEnemis.Length; i++)
            if (source.bigEnemis[i])
                this.bigEnemys += 1 << (i % 32);

        this.specialCoinChance = source.chanceToSpecialCoins;
        this.offlineLeaderboards = source.offlineLeaderboard.ToArray();

        this.allowHealthPotions = source.allowHealthPotions;
        this.chanceIngredientInIce = source.chanceToIngredientInIce;
        this.chanceToNonspecifienIcoBlock = source.chanceToNonspecifienIcoBlock;
    }

    /// <summary>
    /// Returns false when the file is missing or empty; otherwise it deserializes the text and
    /// overwrites the mine's settings.
    /// </summary>
    public static bool loadAndUse(string name, DataForMine mine)
    {
        string dataFolder = Application.persistentDataPath + "/EventMines/" + name;
        if (File.Exists(dataFolder))
        {
            string txt = File.ReadAllText(dataFolder);

            // An empty file counts as no data and leaves the mine unchanged.
            if (string.IsNullOrEmpty(txt))
                return false;

            MineSerializedSetter data = GameSaver.DeserializeObject<MineSerializedSetter>(txt);
            data.updateMineDataByMe(mine);
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Saves first, then applies the same text; any existing file of that name is replaced.
    /// </summary>
    public static void saveAndUse(string txt, string name, DataForMine mine)
    {
        //save
        string dataFolder = Application.persistentDataPath + "/EventMines/" + name;
        // File.WriteAllText does not create folders, so the EventMines folder must already exist.
        File.WriteAllText(dataFolder, txt);

        //apply
        MineSerializedSetter data = GameSaver.DeserializeObject<MineSerializedSetter>(txt);
        data.updateMineDataByMe(mine);
    }


    /// <summary>
    /// Writes every stored value back into data, wrapping arrays in fresh lists so later edits to
    /// those lists leave this object's arrays alone.
    /// </summary>
    void updateMineDataByMe(DataForMine data)
    {
        data.baseLineCoun = this.startSize;
        data.addLineAfterMeters = new List<int>(this.addAfterMeters);
        data.startSpeed = this.startMult;
        data.acceleratePer = this.speedupEach;
        data.accelerateValue = this.speedupMult;

        data.goodShapes = new List<DataForMine.DataAllowedToGenerate>(this.goodShapes);
        data.badShapes = new List<DataForMine.DataAllowedToGenerate>(this.badShapes);
        data.hardShapes = new List<DataForMine.DataAllowedToGenerate>(this.hardShapes);
        data.easyShapes = new List<DataForMine.DataAllowedToGenerate>(this.easyShapes);
        data.configs = new List<DataForMine.GeneratorConfigs>(this.configs);

        // The image type is world*2+1, so world 2 sets mineBGType 2 and mineType 5.
        data.mineBGType = (DataForMine.MineBG)this.world;
        data.mineType = (DataForMine.MineWorldImage)(this.world * 2 + 1);

        // Assigned by reference, so data and this object share these arrays.
        data.treasureChestProbabilities = this.chestChance;
        data.treasureChestDepth = this.chestDepth;

        data.specialRecipesAvailable = new List<string>(this.specialrecipeNames);

        data.emptyMagicProbability = this.emptyMagicProbability;
        data.magicProbability = this.magicProbability;
        data.goodProbability = this.goodProbability;
        data.easyProbability = this.easyProbability;
        data.hardProbability = this.hardProbability;
        data.badProbability = this.badProbability;
        data.ingredientProbability = this.ingredientProbability;

        data.drilledIngredientLimit = this.drilledIngredientLimit;
        data.drilledIngredientProbability = this.drilledIngredientProbability;

        // Unpacks only as many bits as data.bigEnemis has entries; entry i is true when bit i of
        // the mask is set.
        for (int i = 0; i < data.bigEnemis.Length; i++)
            data.bigEnemis[i] = (this.bigEnemys & (1 << i)) > 0;

        data.chanceToSpecialCoins = (this.specialCoinChance);
        data.offlineLeaderboard = new List<DataForMine.ChangeOnDistance>(this.offlineLeaderboards);

        data.allowHealthPotions = this.allowHealthPotions;
        data.chanceToIngredientInIce = this.chanceIngredientInIce;
        data.chanceToNonspecifienIcoBlock = this.chanceToNonspecifienIcoBlock;
    }
}
