using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourcesManager : MonoBehaviour
{
    /// <summary>
    /// Shared root for bundle URLs and texture file URLs, e.g. streamingAssetsPath +
    /// "/AssetBundles/".
    /// </summary>
    private static string baseStoragePath = Application.streamingAssetsPath + "/AssetBundles/";
    /// <summary>
    /// Folder appended by BundlesToLoad.url; it is fixed, so every bundle URL points into this
    /// folder on every platform.
    /// </summary>
    private static string platformString = "android/";

    /// <summary>
    /// load reads names[0] as the ingredient CSV and names[1] as the equipment CSV, which also
    /// supplies the recipes.
    /// </summary>
    public static string[] names = new string[] { "ingredients-n", "equipment-n", "levelUps" };
    public enum ConfigName { Ingredients, Equipment, Ranks }
    public enum RanksColumsName { ID, RANK, INCREMENT, LVLXP, DISKS }


    //config data
    //resources
    public tk2dSpriteCollectionData itemSprites;
    /// <summary>
    /// Used instead of an ingredient's SpriteName when itemSprites has no sprite of that name.
    /// </summary>
    public string defaultIngredientSprite;
    /// <summary>
    /// Indexed by (int)Category in load, so it needs an entry for every equipment category that
    /// appears in the data.
    /// </summary>
    public string[] defaultEquipmentSprite;
    //data
    [HideInInspector]
    public Dictionary<string, InventoryItemIngredient> ingredients;
    /// <summary>
    /// All item and recipe dictionaries are keyed by column 0 of their CSV row.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, InventoryItemEquipment> equipments;
    [HideInInspector]
    public Dictionary<string, InventoryItemRecipe> recipes;
    [HideInInspector]
    public List<InventoryItemSpecialRecipe> specialRecipes;
    //optimization data
    private List<string> ingredientKeys;
    /// <summary>
    /// Key order here fixes the row order of equipmentProbabilities; ingredientKeys does the same
    /// for probabilityGetter.
    /// </summary>
    private List<string> equipmentKeys;
    /// <summary>
    /// Helmet sprite names in equipment enumeration order, indexed by getHelmetSpriteForGiver.
    /// </summary>
    private List<string> helmetSprites;
    /// <summary>
    /// One list per EquipmentInventory category, indexed by (int)Category.
    /// </summary>
    public List<List<InventoryItemEquipment>> equipmentsByCategory;
    private List<InventoryItemIngredient> ingredientList;
    /// <summary>
    /// For each ingredient name, the largest count any recipe asks for; 0 if no recipe uses it.
    /// </summary>
    private Dictionary<string, int> maxIngredientNeeded;

    //data load info
    public bool loaded = false;

    //list of all assetbundles
    public List<BundlesToLoad> allBundles;

    public DownloadProgressDisplayerd tmpDownloadProgress;
    /// <summary>
    /// Latched "bundle is downloading" flags for checkTextureLoading; they are only recomputed when
    /// it is called with freez set.
    /// </summary>
    private bool worlDownloading;
    private bool soundDownloading;

    /// <summary>
    /// Serializable so the bundle list can be filled in the Inspector through allBundles.
    /// </summary>
    [System.Serializable]
    public class BundlesToLoad
    {
        public string iOSName;
        public string androidName;
        public int tryAfterLevel;
        /// <summary>
        /// 0 means idle, -1 means downloadAsset is running, 1 means downloadAssetAndStore is
        /// running; canGetBundle folds this into its return code.
        /// </summary>
        public int loadinInProgress=0;
        public int versionBundle;
        /// <summary>
        /// Holds WWW progress from 0 to 1 while a coroutine runs, then 200 on success or -200 on
        /// error.
        /// </summary>
        public float downloadingStatus = 0;
        /// <summary>
        /// The world this bundle serves; the entry with notSelected is read by checkTextureLoading
        /// as the second, shared bundle.
        /// </summary>
        public DataForMine.MineBG forWorld;
        /// <summary>
        /// First texture loaded from the bundle; getContent keeps returning it for later calls.
        /// </summary>
        private Texture2D cachedContent;
        public AssetBundle bundle;

        /// <summary>
        /// Always the Android file name; iOSName is not used to build URLs.
        /// </summary>
        public string name
        {
            get
            {
                return androidName;
            }
        }

        /// <summary>
        /// Full bundle location, e.g. baseStoragePath + "android/" + androidName.
        /// </summary>
        public string url {
            get {
                System.Text.StringBuilder dsString = new System.Text.StringBuilder(baseStoragePath);
                dsString.Append(platformString);
                dsString.Append(name);
                return dsString.ToString();
            }
        }

        public bool isCached
        {
            get
            {
                // Asks Unity's cache whether this URL is stored at exactly versionBundle, so
                // raising versionBundle makes a cached copy count as missing.
                return Caching.IsVersionCached(url, versionBundle);
            }
        }

        /// <summary>
        /// Returns false when the bundle is already cached, so the caller can move on to the next
        /// entry; otherwise starts a download unless one is already running, and returns true.
        /// </summary>
        public bool tryLoad(MonoBehaviour go)
        {
            if (isCached) return false;
            if (loadinInProgress == 0)
            {
                go.StartCoroutine(downloadAsset());
            }
            return true;
        }

        /// <summary>
        /// Only fills Unity's cache through LoadFromCacheOrDownload; the bundle field is not set
        /// here, so canGetBundle must be called later to load it into memory.
        /// </summary>
        IEnumerator downloadAsset()
        {
            loadinInProgress = -1;
            downloadingStatus = 0;
            using (WWW www = WWW.LoadFromCacheOrDownload(url, versionBundle))
            {
                while (!www.isDone)
                {
                    downloadingStatus = www.progress;
                    // Progress is sampled every 0.1 seconds rather than every frame.
                    yield return new WaitForSeconds(0.1f);
                }
                if (www.error != null)
                {
                   EgameStart.Instance.debugMsgSec =  string.Format("bundle {1} download error: {0}", www.error, url);
                    downloadingStatus = -200;
                }
                else
                {
                    downloadingStatus = 200;
                }
            }
            // Cleared after the WWW is disposed so that tryLoad and canGetBundle may start a new
            // coroutine.
            loadinInProgress = 0;
        }

        /// <summary>
        /// Returns 1 when a bundle or texture is already in memory, -6 while downloadAsset runs, -4
        /// while downloadAssetAndStore runs, 0 when cached (and starts loading into memory), and -5
        /// when not cached (starting a download only if canDownload). With go null no coroutine
        /// starts, but the same codes are returned.
        /// </summary>
        public int canGetBundle(MonoBehaviour go, bool canDownload)
        {
            if (bundle != null || cachedContent!=null) return 1;
            if (loadinInProgress != 0) return -5+loadinInProgress;
            if (go != null)
            {
                if (isCached)
                {
                    go.StartCoroutine(downloadAssetAndStore());
                }
                else if (canDownload)
                {
                    go.StartCoroutine(downloadAsset());
                }
            }
            return isCached?0:-5;
        }

        /// <summary>
        /// imgName matters only on the first successful call; after that the stored texture is
        /// returned whatever name is passed. Returns null while the bundle is not in memory.
        /// </summary>
        public Texture2D getContent(string imgName)
        {
            if (cachedContent != null) return cachedContent;
            if (bundle == null) return null;
            cachedContent = bundle.LoadAsset<Texture2D>(imgName);
            return cachedContent;
        }

        /// <summary>
        /// With unload set, the bundle is unloaded with Unload(false), so the returned clip stays
        /// usable but the bundle has to be loaded again for later calls.
        /// </summary>
        public AudioClip getAudioClip(string audioName, bool unload)
        {
            if (bundle == null) return null;
            AudioClip res = bundle.LoadAsset<AudioClip>(audioName);
            if (unload)
            {
                bundle.Unload(false);
                bundle = null;
            }
            return res;
        }

        /// <summary>
        /// Unload(true) also destroys assets already loaded from the bundle, including the texture
        /// getContent handed out, so callers must drop their references.
        /// </summary>
        public void unloadAll()
        {
            if (bundle != null)
            {
                bundle.Unload(true);
                bundle = null;
                cachedContent = null;
            }
        }

        /// <summary>
        /// Loads the bundle into memory from its plain URL without a version, polling every frame;
        /// it is started by canGetBundle only when isCached is true.
        /// </summary>
        IEnumerator downloadAssetAndStore()
        {
            loadinInProgress = 1;
            downloadingStatus = 0;
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    downloadingStatus = www.progress;
                    yield return null;
                }
                if (www.error != null)
                {
                    bundle = null;
                    downloadingStatus = -200;
                }
                else
                {
                    bundle = www.assetBundle;
                    downloadingStatus = 200;
                }
            }
            loadinInProgress = 0;
        }
    }

    #region singleton stuff

    private static ResourcesManager _instance = null;


    /// <summary>
    /// Lazily finds a ResourcesManager in the scene and runs load on it if needed; returns null
    /// when there is none.
    /// </summary>
    public static ResourcesManager Instance
    {
        get
        {
	
            if (_instance == null)
            {
                
                _instance = FindObjectOfType(typeof(ResourcesManager)) as ResourcesManager;

                if (_instance == null) { return null; }

                if (!_instance.loaded)
                    _instance.load();
            }
		
            return _instance;
        }
    }

    void OnDestroy()
    {
        // Cleared so that the next Instance access searches the scene again instead of returning a
        // destroyed object.
        _instance = null;
    }

    void Awake()
    {
        // Data is loaded before this object becomes the instance, so Instance never hands out an
        // unloaded manager.
        if (!loaded)
            load();

        _instance = this;
    }

    #endregion

    /// <summary>
    /// Runs only on a local-network connection. Walks allBundles in order, skipping entries whose
    /// tryAfterLevel is not below MineManager's lastStartedMine; cached entries return false and
    /// the walk continues, and it stops after the first entry that starts or already has a
    /// download, so one call starts at most one download.
    /// </summary>
    public void tryLoadAssetbundles()
    {

    if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) return;
     bool res = false;
        for (int i = 0; i < allBundles.Count && !res; i++)
        {
            if (allBundles[i].tryAfterLevel < InGameSerializedSingleton<MineManager>.Instance.lastStartedMine)
            {
                res = allBundles[i].tryLoad(this);
            }
        }
    }

    /// <summary>
    /// Returns the first entry for the world, or null.
    /// </summary>
    public BundlesToLoad getBundleForWorld(DataForMine.MineBG world)
    {
        for (int i = 0; i < allBundles.Count; i++)
        {
            if ( world == allBundles[i].forWorld)
            {
                return allBundles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the lookups, this unloads every entry that matches the world.
    /// </summary>
    public void unloadBundleForWorld(DataForMine.MineBG world)
    {
        for (int i = 0; i < allBundles.Count; i++)
        {
            if (world == allBundles[i].forWorld)
            {
                allBundles[i].unloadAll();
            }
        }
    }

    /// <summary>
    /// Returns the canGetBundle code of the first matching entry, with force passed as canDownload,
    /// or -50 when no entry serves the world.
    /// </summary>
    public int loadTextureForWorld(DataForMine.MineBG world, bool force)
    {
        for (int i = 0; i < allBundles.Count; i++)
        {
            if (world == allBundles[i].forWorld)
            {
                    int c = allBundles[i].canGetBundle(this, force);

                    return c;
            }
        }
        return -50;
    }

    public float[] texturePercentFracts = new float[]{0.6f,0.4f};

    /// <summary>
    /// Combines two bundles' status: the world's entry and the notSelected entry. When only one is
    /// marked downloading, that one's raw status is returned; -500 means no matching entry.
    /// </summary>
    public float checkTextureLoading(DataForMine.MineBG world, bool freez = false)
    {
        float worldRes = -500f;
        float soundRes = -500f;
        float wF = -1;
        float soundWF = -1;
        for (int i = 0; i < allBundles.Count; i++)
        {
            if (world == allBundles[i].forWorld)
            {
                // The world entry being busy sets the weight applied to the notSelected entry's
                // status, and the notSelected entry sets the weight for the world's status.
                if (allBundles[i].loadinInProgress != 0 || (worlDownloading && !freez)) soundWF = 0.85f;
                if (freez)
                {
                    worlDownloading = (soundWF > 0);
                }
                worldRes = allBundles[i].downloadingStatus;
            }
            if (allBundles[i].forWorld == DataForMine.MineBG.notSelected)
            {
                if (allBundles[i].loadinInProgress != 0 || (soundDownloading && !freez)) wF = 0.15f;
                if (freez)
                {
                    soundDownloading = (wF > 0);
                }
                soundRes = allBundles[i].downloadingStatus;
            }

        }
        // With wF unset the notSelected entry is idle, so only the world entry's status is
        // returned.
        if (wF < 0) return worldRes;
        if (soundWF < 0) return soundRes;

        // Exactly one status negative (+0.01 makes a status of 0 count as positive): the failed
        // side counts as 1. Example: notSelected at -200, world at 0.3 gives 1 * 0.85 + 0.3 * 0.15
        // = 0.895.
        if ((worldRes + 0.01f) * (soundRes + 0.01f) < 0)
        {
            if (soundRes < 0) soundRes = 1;
            if (worldRes < 0) worldRes = 1;
        }
        else if (worldRes + soundRes < 350)
        {
            if (soundRes > 1) soundRes = 1;
            if (worldRes > 1) worldRes = 1;
        }

        return soundRes * soundWF + worldRes * wF;
    }



    /// <summary>
    /// Returns null when no entry serves the world or its bundle is not in memory yet.
    /// </summary>
    public Texture2D getTextureForWorld(DataForMine.MineBG world, string imgName)
    {
        for (int i = 0; i < allBundles.Count; i++)
        {
            if (world == allBundles[i].forWorld)
            {
                return allBundles[i].getContent(imgName);
            }
        }
        return null;
    }

    /// <summary>
    /// Indexed by the same type number as materials; isHdInUse reads materials[type], so materials
    /// must be at least as long.
    /// </summary>
    public TextureLoadData[] texturesToLoad;
    public Material[] materials;
    /// <summary>
    /// Per file name, true while its download coroutine runs.
    /// </summary>
    private Dictionary<string, bool> loadStart;
    /// <summary>
    /// Per file name, true once its bytes were written to the cache folder.
    /// </summary>
    private Dictionary<string, bool> downloaded;
    /// <summary>
    /// Called with a progress value from 0 to 1 during the download, then 200 on success or -200 on
    /// error.
    /// </summary>
    public System.Action<string, float> downloadFileProgress;

    #region Texture_loading

    public void startDownloadImage(int type)
    {
        
    }

    /// <summary>
    /// Downloads baseStoragePath + fileName (no platform folder) and writes it under
    /// ResourcesPreparer.cachedFolderPath; a second call for a name already marked in loadStart
    /// exits at once.
    /// </summary>
    IEnumerator downloadCorutine(string fileName)
    {
        if (loadStart == null) loadStart = new Dictionary<string, bool>();
        if (loadStart.ContainsKey(fileName))
        {
            if (loadStart[fileName])
                yield break; //If the desired texture is already downloading
            else
                loadStart[fileName] = true;
        }
        else 
            loadStart.Add(fileName, true);

        System.Text.StringBuilder downloadString = new System.Text.StringBuilder(baseStoragePath);
        downloadString.Append(fileName);

        using (WWW www = new WWW(downloadString.ToString()))
        {
            // Leaves the polling loop as soon as either completion or an error is reported.
            while(!(www.isDone || www.error != null))
            {
                if (downloadFileProgress != null) downloadFileProgress(fileName, www.progress);
                yield return new WaitForSeconds(0.1f);
            }
            yield return www;
            if (www.error != null && www.error.Length > 0)
            {
                if (downloadFileProgress != null) downloadFileProgress(fileName, -200);
            }
            else
            {
                string myPath = ResourcesPreparer.cachedFolderPath + fileName;

                System.IO.File.WriteAllBytes(myPath, www.bytes);
                if (downloaded == null) downloaded = new Dictionary<string, bool>();
                if (downloaded.ContainsKey(fileName)) downloaded[fileName] = true;
                else downloaded.Add(fileName, true);

                if (downloadFileProgress != null) downloadFileProgress(fileName, 200);

                // -2 stays when fileName is not in texturesToLoad, so the loop below starts at -1
                // and does not run.
                int myIndex = -2;
                for (int i = 0; i < texturesToLoad.Length && myIndex < 0; i++)
                {
                    if (fileName == texturesToLoad[i].fullTextureName)
                    {
                        myIndex = i;
                    }
                }

                // Looks at later types in order and requests the first one not yet downloaded;
                // setting i to -1 ends the loop because i becomes 0 and fails i > 0.
                for (int i = myIndex + 1; i > 0 && i < texturesToLoad.Length; i++)
                {
                    if (!isDownloaded(i))
                    {
                        startDownloadImage(i);
                        i = -1;
                    }
                }
            }
        }

        // Reset on both success and error so the same file can be requested again.
        loadStart[fileName] = false;
        yield return null;
    }

    /// <summary>
    /// The HD version counts as in use when the material's current texture name equals
    /// fullTextureName; out-of-range types give false.
    /// </summary>
    public bool isHdInUse(int type)
    {
        if (type >= 0 && type < texturesToLoad.Length)
        {
            return materials[type].mainTexture.name == texturesToLoad[type].fullTextureName;
        }
        return false;
    }

    /// <summary>
    /// True when the HD texture is already on the material, or the file was written during this
    /// session.
    /// </summary>
    public bool isDownloaded(int type)
    {
        if (isHdInUse(type))
            return true;
        if (type >=0 && type < texturesToLoad.Length && downloaded != null && downloaded.ContainsKey(texturesToLoad[type].fullTextureName))
        {
            return downloaded[texturesToLoad[type].fullTextureName];
        }
        return false;
    }

    public bool inProgress(int type)
    {
        if (type >= 0 && type < texturesToLoad.Length && loadStart != null && loadStart.ContainsKey(texturesToLoad[type].fullTextureName))
        {
            return loadStart[texturesToLoad[type].fullTextureName];
        }
        return false;
    }
    #endregion
    /// <summary>
    /// getVal samples these curves at 0.03 per level of distance; greatThen is used when the item
    /// is above the player's level.
    /// </summary>
    public AnimationCurve greatThenLevelCurve;
    public AnimationCurve lessThenLevelCurve;
    /// <summary>
    /// Each row holds weight, equipment key and running total of weights, in equipmentKeys order.
    /// </summary>
    private List<Tuple<int, string, int>> equipmentProbabilities;
    /// <summary>
    /// Level the table was last built for; -1 before the first build.
    /// </summary>
    private int equipmentProbabilitiesParams  = -1;
    [HideInInspector]
    public List<Tuple<int, string, int>> probabilityGetter;
    [HideInInspector]
    public int probabilityCount;
    /// <summary>
    /// Weight for an item at eLevel for a player at level: 50 at equal level, 0 for negative eLevel
    /// or negative curve results. Example: eLevel 10, level 0 evaluates greatThenLevelCurve at 0.3
    /// and multiplies by 50, so a curve value of 0.4 gives 20.
    /// </summary>
    private int getVal(int level, int eLevel)
    {
        if (eLevel < 0) return 0;
        if (eLevel > level)
        {
            int res = Mathf.RoundToInt(greatThenLevelCurve.Evaluate((float)(eLevel - level) * 0.03f) * 50);
            if (res < 0) return 0;
            return res;
        }
        else if (eLevel < level)
        {
            int res = Mathf.RoundToInt(lessThenLevelCurve.Evaluate((float)(level - eLevel) * 0.03f) * 50);
            if (res < 0) return 0;
            return res;
        }
        return 50;
    }

    [HideInInspector]
    private int probabilitySetForVal = -1;

    /// <summary>
    /// Cache key packs the mine into the upper bits: lastMine 3 and rarity 2 give 3 * 16 + 2 = 50.
    /// The first call always builds the table; later calls with the same key return without
    /// rereading the inventory.
    /// </summary>
    public void setIngredientProbabilities(int lastMine, int rarity)
    {
        int val = (lastMine << 4) + rarity;

        if (probabilityGetter == null) probabilityGetter = new List<Tuple<int, string, int>>(ingredientKeys.Count);
        else if (probabilitySetForVal == val) return;

        probabilitySetForVal = val;

        // When the row count still matches, existing tuples are overwritten in place; otherwise
        // the list is rebuilt.
        bool same = probabilityGetter.Count == ingredientKeys.Count;
        probabilityCount = 0;
        if (!same)
        {
            probabilityGetter.Clear();
            for (int i = 0; i < ingredientKeys.Count; i++)
            {
                int cVal = 0;

                // An ingredient gets weight 50 only if it is always in the shop or the inventory
                // holds it, and its rarity matches (rarity -1 accepts all); otherwise 0. Example
                // weights 50, 0, 50 give running totals 50, 50, 100.
                if (ingredients[ingredientKeys[i]].alwaysInShop || InventoryOfItems.Instance.anyContained(ingredientKeys[i]))
                {
                    if (rarity == -1 || ingredients[ingredientKeys[i]].itemRarity == rarity)
                        cVal = 50;
                }

                probabilityCount += cVal;
                probabilityGetter.Add(new Tuple<int, string, int>(cVal, ingredientKeys[i], probabilityCount));
            }
        }
        else
        {
            for (int i = 0; i < ingredientKeys.Count; i++)
            {
                int cVal = 0;

                if (ingredients[ingredientKeys[i]].alwaysInShop || InventoryOfItems.Instance.anyContained(ingredientKeys[i]))
                {
                    if (rarity == -1 || ingredients[ingredientKeys[i]].itemRarity == rarity)
                        cVal = 50;
                }

                probabilityCount += cVal;
                probabilityGetter[i].Value1 = cVal;
                probabilityGetter[i].Value2 = ingredientKeys[i];
                probabilityGetter[i].Value3 = probabilityCount;
            }
        }
    }

    /// <summary>
    /// LevelLimit and level are integers, so the 2.1 bound means a level difference of at most 2.
    /// </summary>
    public bool haveAnySpecialRecipe(int level)
    {
        for (int i = 0; i < specialRecipes.Count; i++)
        {
            if (Mathf.Abs(specialRecipes[i].result.LevelLimit - level) < 2.1f
                && InventoryOfRecipes.Instance.canGenerate(specialRecipes[i].name))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks uniformly among the recipes that pass the same test as haveAnySpecialRecipe; null when
    /// none do.
    /// </summary>
    public InventoryItemSpecialRecipe getRandomSpecialRecipe(int level)
    {
        List<int> allVal = new List<int>();
        for (int i = 0; i < specialRecipes.Count; i++)
        {
            if (Mathf.Abs(specialRecipes[i].result.LevelLimit - level) < 2.1f
                && InventoryOfRecipes.Instance.canGenerate(specialRecipes[i].name))
            {
                allVal.Add(i);
            }
        }

        if (allVal.Count > 0)
        {
            return specialRecipes[allVal[ Random.Range(0, allVal.Count)]];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Rebuilt only when the level changes; rows are updated in place and extended as needed.
    /// </summary>
    public void setEquipmentProbabilities(int level)
    {
        if (equipmentProbabilities == null)
        {
            equipmentProbabilities = new List<Tuple<int, string, int>>();
        }
        else if (equipmentProbabilitiesParams == level)
        {
            return;
        }
        equipmentProbabilitiesParams = level;
        int counter = 0;
        for (int i = 0; i < equipmentKeys.Count; i++)
        {
            int thisVal = getVal(level, equipments[equipmentKeys[i]].LevelLimit);
            counter += thisVal;
            if (equipmentProbabilities.Count <= i)
            {
                equipmentProbabilities.Add(new Tuple<int, string, int>(thisVal, equipmentKeys[i], counter));
            }
            else
            {
                equipmentProbabilities[i].Value1 = thisVal;
                equipmentProbabilities[i].Value2 = equipmentKeys[i];
                equipmentProbabilities[i].Value3 = counter;
            }
        }
    }

    #region data loading procedures

    /// <summary>
    /// Order matters: ingredients must exist before recipes look them up, and maxIngredientNeeded
    /// needs one entry per ingredient before recipe counts are folded into it. The ingredient step
    /// calls setIngredientProbabilities, which reads InventoryOfItems.Instance.
    /// </summary>
    public void load()
    {
        // Shared empty ingredient with an empty display name, created again on each load.
        InventoryItem.nullInventoryItem = ScriptableObject.CreateInstance<InventoryItemIngredient>();
        InventoryItem.nullInventoryItem.IngameName = string.Empty;

        TextAsset csvFile = Resources.Load(names[0]) as TextAsset;
        if (csvFile != null)
        {
            ingredients = parseIngredients(csvFile.text);
            ingredientKeys = new List<string>(ingredients.Keys);

            ingredientList = new List<InventoryItemIngredient>(ingredients.Count);
            maxIngredientNeeded = new Dictionary<string, int>();
            foreach (var current in ingredients.Values)
            {
                ingredientList.Add(current);
                maxIngredientNeeded.Add(current.name, 0);
                if (!itemSprites.containSprite(current.SpriteName))
                {
                    current.SpriteName = defaultIngredientSprite;
                }
            }
            setIngredientProbabilities(0, -1);
        }
        Resources.UnloadAsset(csvFile);
        csvFile = null;

        // Category lists are created for every category up to TOTAL_NUM before any equipment is
        // sorted into them.
        equipmentsByCategory = new List<List<InventoryItemEquipment>>();
        for (int i = 0; i < (int)EquipmentInventory.CATEGORIES.TOTAL_NUM; ++i)
        {
            equipmentsByCategory.Add(new List<InventoryItemEquipment>());
        }
        csvFile = Resources.Load(names[1]) as TextAsset;
        if (csvFile != null)
        {
            equipments = parseEquipment(csvFile.text);
            equipmentKeys = new List<string>(equipments.Keys);
            helmetSprites = new List<string>();
            foreach (var current in equipments.Values)
            {
                if (!itemSprites.containSprite(current.SpriteName))
                {
                    current.SpriteName = defaultEquipmentSprite[(int)current.Category];
                }
                if (current.Category == EquipmentInventory.CATEGORIES.HELMET)
                {
                    helmetSprites.Add(current.SpriteName);
                }
                equipmentsByCategory[(int)current.Category].Add(current);
            }
        }

        // Recipes come from the same equipment text; a row becomes a recipe when it names known
        // ingredients in columns 3 and 4 (see parseRecipe).
        if (csvFile != null)
        {
            recipes = parseRecipes(csvFile.text, ingredients, equipments);
            specialRecipes = new List<InventoryItemSpecialRecipe>();
            foreach (var current in recipes.Values)
            {
                if (maxIngredientNeeded[current.item1.name] < current.item1Count)
                {
                    maxIngredientNeeded[current.item1.name] = current.item1Count;
                }
                if (maxIngredientNeeded[current.item2.name] < current.item2Count)
                {
                    maxIngredientNeeded[current.item2.name] = current.item2Count;
                }
                if (current is InventoryItemSpecialRecipe)
                {
                    InventoryItemSpecialRecipe sRecipe = current as InventoryItemSpecialRecipe;
                    // A third ingredient is optional; a null item3 (blank or "Crystals") does not
                    // count toward maxIngredientNeeded.
                    if (sRecipe.item3 != null && maxIngredientNeeded[sRecipe.item3.name] < sRecipe.item3Count)
                    {
                        maxIngredientNeeded[sRecipe.item3.name] = sRecipe.item3Count;
                    }
                    specialRecipes.Add(sRecipe);
                }
            }
        }
        Resources.UnloadAsset(csvFile);
        csvFile = null;
        // Set last so Instance and Awake only skip load after every table is built.
        loaded = true;
    }

    public int helmetCount
    {
        get
        {
            return helmetSprites.Count;
        }
    }

    /// <summary>
    /// Shifting by 3 maps eight consecutive giver ids to one helmet: giverId 21 gives index 2.
    /// Indexes out of range fall back to 0.
    /// </summary>
    public string getHelmetSpriteForGiver(int giverId)
    {
        int id = giverId >> 3;
        if (id < 0) id = 0;
        if (id >= helmetSprites.Count) id = 0;
        return helmetSprites[id];
    }

    /// <summary>
    /// Dictionary indexer, so an unknown ingredient name throws KeyNotFoundException.
    /// </summary>
    public int maxNeededForIngredient(string ingredientName)
    {
        return maxIngredientNeeded[ingredientName];
    }

    /// <summary>
    /// Returns an item at exactly the current level if one exists. Otherwise equipmentUpper is the
    /// highest level below and equipmentLower the lowest above; the one above wins only when
    /// strictly closer and at most 2 levels away. Example at level 10: 8 and 11 give 11, 8 and 13
    /// give 8; with neither, null.
    /// </summary>
    public InventoryItemEquipment getEquipmentInCategory(int category)
    {
        InventoryItemEquipment equipmentUpper = null;
        InventoryItemEquipment equipmentLower = null;
        int currentLevel = InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel;
        for (int i = 0; i < this.equipmentsByCategory[category].Count; i++)
        {
            if (this.equipmentsByCategory[category][i].LevelLimit == currentLevel)
            {
                return this.equipmentsByCategory[category][i];
            }
            else if (this.equipmentsByCategory[category][i].LevelLimit < currentLevel &&
                (equipmentUpper == null || equipmentUpper.LevelLimit < this.equipmentsByCategory[category][i].LevelLimit))
            {
                equipmentUpper = this.equipmentsByCategory[category][i];
            }
            if (this.equipmentsByCategory[category][i].LevelLimit > currentLevel
                && (equipmentLower == null || equipmentLower.LevelLimit > this.equipmentsByCategory[category][i].LevelLimit))
            {
                equipmentLower = this.equipmentsByCategory[category][i];
            }
        }
        int levelDiffLower = equipmentLower == null ? 1000 : equipmentLower.LevelLimit - currentLevel;
        int levelDiffUpper = equipmentUpper == null ? 1000 : currentLevel - equipmentUpper.LevelLimit;
        if (levelDiffLower < levelDiffUpper && levelDiffLower < 3)
        {
            return equipmentLower;
        }
        else
        {
            return equipmentUpper;
        }
    }

    public InventoryItemEquipment getRandomEquipment()
    {
        setEquipmentProbabilities(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel);
        // Draws 1..total and takes the first row whose running total reaches it. Totals 50, 70,
        // 100 with draw 60 pick the second row; a zero-weight row shares the previous total and is
        // never reached first.
        int rndValue = UnityEngine.Random.Range(0, equipmentProbabilities[equipmentProbabilities.Count-1].Value3) + 1;
        int i = 0;
        while (equipmentProbabilities[i].Value3 < rndValue) i++;
        return equipments[equipmentProbabilities[i].Value2];
    }

    public InventoryItemEquipment getEquipmentByName(string itemName)
    {
        if (equipments.ContainsKey(itemName))
        {
            return equipments[itemName];
        }
        return null;
    }

    public bool isEquipment(string itemName)
    {
        return equipments.ContainsKey(itemName);
    }

    public InventoryItem getItemByName(string itemName)
    {
        if (ingredients.ContainsKey(itemName))
        {
            return ingredients[itemName];
        }
        else if (equipments.ContainsKey(itemName))
        {
            return equipments[itemName];
        }
        return null;
    }

    public InventoryItemIngredient getIngredientByName(string itemName)
    {
        if (ingredients.ContainsKey(itemName))
        {
            return ingredients[itemName];
        }
        return null;
    }

    public InventoryItemIngredient getRandomIngredient(int rarity)
    {
        setIngredientProbabilities(InGameSerializedSingleton<MineManager>.Instance.lastStartedMine, rarity);
        // Same pick as getRandomEquipment; when no ingredient qualifies, the total is 0, the draw
        // is 1, no row reaches it and null is returned.
        int rndValue = UnityEngine.Random.Range(0, probabilityCount) + 1;
        for (int i = 0; i < probabilityGetter.Count; i++)
        {
            if (rndValue <= probabilityGetter[i].Value3)
                return ingredients[probabilityGetter[i].Value2];
        }
        return null;
    }

    public List<InventoryItemIngredient> getAllIngredients()
    {
        // Returns the internal list itself, so changes by a caller alter the manager's data.
        return ingredientList;
    }

    public int getEquipmentsCoun()
    {
        return equipments.Count;
    }

    public int getIngredientCount()
    {
        return ingredients.Count;
    }

    public InventoryItemRecipe getRecipeByName(string name)
    {
        if (recipes.ContainsKey(name))
        {
            return recipes[name];
        }
        return null;
    }

    /// <summary>
    /// Returns the first match in dictionary enumeration order, or null.
    /// </summary>
    public InventoryItemRecipe getRecipeForIngredients(InventoryItemRecipe source)
    {
        foreach (var current in recipes.Values)
        {
            if (source.HasSameIngredients(current))
            {
                return current;
            }
        }
        return null;
    }

    List<InventoryItemRecipe> tmpRecileList;

    /// <summary>
    /// The returned list is reused and cleared on each call, so callers must copy it before calling
    /// again; names without a recipe are skipped.
    /// </summary>
    public List<InventoryItemRecipe> getRecipesByNames(List<string> names)
    {
        if(tmpRecileList == null) tmpRecileList = new List<InventoryItemRecipe>();
        else tmpRecileList.Clear();

        for (int i = 0; i < names.Count; i++)
        {
            if (recipes.ContainsKey(names[i]))
            {
                tmpRecileList.Add(recipes[names[i]]);
            }
        }
        return tmpRecileList;
    }

    public static Dictionary<string, InventoryItemRecipe> parseRecipes(string csv, Dictionary<string, InventoryItemIngredient> ingredients, Dictionary<string, InventoryItemEquipment> equipments)
    {
        List<List<string>> lines = parseCSV(csv);
        Dictionary<string, InventoryItemRecipe> result = new Dictionary<string, InventoryItemRecipe>();
        // Starts at 1 to skip the header row; on duplicate names the first row wins.
        for (int i = 1; i < lines.Count; i++)
        {
            InventoryItemRecipe current = parseRecipe(lines[i], ingredients, equipments);
            if (current != null)
            {
                if (!result.ContainsKey(current.name))
                {
                    result.Add(current.name, current);
                }
            }
        }
        return result;
    }

    public static InventoryItemRecipe parseRecipe(List<string> line, Dictionary<string, InventoryItemIngredient> ingredients, Dictionary<string, InventoryItemEquipment> equipments)
    {
        // Needs at least 26 columns, a non-empty recipe name that is also an equipment name, and
        // two known ingredients in columns 3 and 4; any other row is dropped.
        if (line == null || line.Count < 26 || line[0] == string.Empty || line[3] == string.Empty || line[4] == string.Empty || !ingredients.ContainsKey(line[3]) || !ingredients.ContainsKey(line[4]) || !equipments.ContainsKey(line[0]))
        {
            return null;
        }
        InventoryItemRecipe result = null;
        int item3Count = specialTryParse(line[8], 0);
        // A positive count in column 8 makes this a special recipe with a third item in column 5.
        if (item3Count > 0)
        {
            InventoryItemSpecialRecipe inventoryItemSpecialRecipe = ScriptableObject.CreateInstance<InventoryItemSpecialRecipe>();
            inventoryItemSpecialRecipe.item3Count = item3Count;

            bool onlySpaces = true;
            for (int ti = 0; ti < line[5].Length; ti++)
            {
                if (line[5][ti] != ' ' && line[5][ti] != '\t' && line[5][ti] != '\n'&& line[5][ti] != '\r')
                {
                    onlySpaces = false;
                    break;
                }
            }

            // A blank column 5 or "Crystals" leaves item3 null; any other name not found among
            // ingredients drops the row.
            if (onlySpaces)
            {
                inventoryItemSpecialRecipe.item3 = null;
            }
            else
                if (ingredients.ContainsKey(line[5]))
                {
                    inventoryItemSpecialRecipe.item3 = ingredients[line[5]];
                }
                else
                    if (line[5] == "Crystals")
                    {
                        inventoryItemSpecialRecipe.item3 = null;
                    }
                    else
                    {
                        return null;
                    }

            result = inventoryItemSpecialRecipe;
        }
        if (result == null)
        {
            result = ScriptableObject.CreateInstance<InventoryItemRecipe>();
        }
        result.name = line[0];
        result.item1 = ingredients[line[3]];
        result.item1Count = specialTryParse(line[6], 1);
        result.item2 = ingredients[line[4]];
        result.item2Count = specialTryParse(line[7], 1);
        result.result = equipments[line[0]];

        // Columns hold minutes, stored as seconds: crafting defaults to 15 minutes (900 s),
        // experiments to 30 minutes (1800 s).
        result.CraftingTimeSeconds = specialTryParse(line[22], 15) * 60f;
        result.ExperimentTime = specialTryParse(line[21], 30) * 60f;
		
        return result;
    }

    public static Dictionary<string, InventoryItemIngredient> parseIngredients(string csv)
    {
        List<List<string>> lines = parseCSV(csv);
        Dictionary<string, InventoryItemIngredient> result = new Dictionary<string, InventoryItemIngredient>();
        // Header row skipped; on duplicate names the first row wins.
        for (int i = 1; i < lines.Count; i++)
        {
            InventoryItemIngredient current = parsetIngredientItem(lines[i]);
            if (current != null)
            {
                if (result.ContainsKey(current.name))
                {
                    continue;
                }
                result.Add(current.name, current);
            }
        }
        return result;
    }

    private static InventoryItemIngredient parsetIngredientItem(List<string> line)
    {
        int lenght = 14;
        // Needs at least 14 columns and non-empty columns 0, 1 and 4; column 1 being non-empty is
        // what lets fillItemField read its first character.
        if (line == null || line.Count < lenght || line[0] == string.Empty || line[1] == string.Empty || line[4] == string.Empty)
        {
            return null;
        }
        InventoryItemIngredient inventoryItemIngredient = ScriptableObject.CreateInstance<InventoryItemIngredient>();
        fillItemField(inventoryItemIngredient, line, 5);
        int takenScore = 0;
        if (int.TryParse(line[8], out takenScore))
        {
            inventoryItemIngredient.takenScore = takenScore;
        }
        else
        {
            inventoryItemIngredient.takenScore = 10;
        }
        // Flags are set only by the exact value 1; rarity defaults to 0 and sell cost to 1.
        inventoryItemIngredient.alwaysInShop = (specialTryParse(line[6], 0) == 1);
        inventoryItemIngredient.sellCost = specialTryParse(line[10], 1);
        inventoryItemIngredient.buyCrystalCost = specialTryParse(line[11], 0);
        inventoryItemIngredient.fromStone = (specialTryParse(line[12], 0) == 1);
        inventoryItemIngredient.itemRarity = specialTryParse(line[13], 0);
        return inventoryItemIngredient;
    }    

    public static Dictionary<string, InventoryItemEquipment> parseEquipment(string csv)
    {
        List<List<string>> lines = parseCSV(csv);
        Dictionary<string, InventoryItemEquipment> result = new Dictionary<string, InventoryItemEquipment>();
        for (int i = 1; i < lines.Count; i++)
        {
            InventoryItemEquipment current = parseEqItem(lines[i]);
            if (current != null)
            {
                // Overrides the rating fillItemField read from column 23, so every equipment
                // starts at 0.
                current.Rating = 0;
                if (result.ContainsKey(current.name))
                {
                    continue;
                }
                else
                {
                    result.Add(current.name, current);
                }
            }
        }
        return result;
    }

    private static InventoryItemEquipment parseEqItem(List<string> line)
    {
        // Needs at least 27 columns and non-empty columns 0 and 12.
        if (line == null || line.Count < 27 || line[0] == string.Empty)
        {
            return null;
        }
        if (line[12] == string.Empty)
        {
            return null;
        }
        InventoryItemEquipment inventoryItemEquipment = ScriptableObject.CreateInstance<InventoryItemEquipment>();
        if (line[1] == string.Empty)
        {
            // Placeholder display name, also needed because fillItemField reads its first
            // character.
            line[1] = "missing-item-id";   
        }
        fillItemField(inventoryItemEquipment, line, 23);

        string cat = line[2];
        // Column 2 maps to a category; any other value drops the row.
        switch (cat)
        {
            case "body":
                inventoryItemEquipment.Category = EquipmentInventory.CATEGORIES.CLOTHES;
                break;
            case "helmet":
                inventoryItemEquipment.Category = EquipmentInventory.CATEGORIES.HELMET;
                break;
            case "lantern":
                inventoryItemEquipment.Category = EquipmentInventory.CATEGORIES.LANTERN;
                break;
            case "necklace":
                inventoryItemEquipment.Category = EquipmentInventory.CATEGORIES.MAGIC;
                break;
            case "pickaxe":
                inventoryItemEquipment.Category = EquipmentInventory.CATEGORIES.PICKAXE;
                break;
            case "ring":
                inventoryItemEquipment.Category = EquipmentInventory.CATEGORIES.RING;
                break;
            default:
                return null;
        }
        inventoryItemEquipment.MaxDurability = specialTryParse(line[16], 20);
        inventoryItemEquipment.HealthModifier = specialTryParse(line[10], 1);
        inventoryItemEquipment.MagicModifier = specialTryParse(line[11], 1);
        inventoryItemEquipment.defaultEffect = specialTryParse(line[24], -1);
        // Column 15 is stored one lower: "5" becomes 4, and a missing value gives 0.
        inventoryItemEquipment.LevelLimit = specialTryParse(line[15], 1) - 1;

        inventoryItemEquipment.repairCoins = specialTryParse(line[17], 20);
        inventoryItemEquipment.repairCost = specialTryParse(line[18], 2);
        inventoryItemEquipment.commonMagicDust = specialTryParse(line[19], 1);
        inventoryItemEquipment.enhanceCoins = specialTryParse(line[20], 135);

        return inventoryItemEquipment;
    }

    /// <summary>
    /// Returns d whenever s does not parse as an int, including null or empty input.
    /// </summary>
    public static int specialTryParse(string s, int d)
    {
        int res = 0;
        if (int.TryParse(s, out res))
        {
            return res;
        }
        return d;
    }

    /// <summary>
    /// Shared columns: 0 name, 1 display name, 9 buy price (default 50), ratingPos rating (default
    /// 0), 25 sprite name. The description is a key built as display name + "_desc".
    /// </summary>
    private static void fillItemField(InventoryItem item, List<string> data, int ratingPos)
    {
        item.name = data[0];
        item.IngameName = data[1];
        item.Description = item.IngameName + "_desc";
        // Without a column 25 sprite, the display name is used with a leading '@' removed: "@gem"
        // becomes "gem".
        if (data.Count < 26 || string.IsNullOrEmpty(data[25]))
        {
            item.SpriteName = item.IngameName;
            if (item.SpriteName[0] == '@')
            {
                item.SpriteName = item.SpriteName.Substring(1);
            }
        }
        else
        {
            item.SpriteName = data[25];
        }
        int buyPrice = 0;
        if (int.TryParse(data[9], out buyPrice))
        {
            item.BuyPrice = buyPrice;
        }
        else
        {
            item.BuyPrice = 50;
        }
        if (int.TryParse(data[ratingPos], out buyPrice))
        {
            item.Rating = buyPrice;
        }
        else
        {
            item.Rating = 0;
        }
    }

    /// <summary>
    /// Splits on commas and newlines outside double quotes; a quote only toggles quoteMode, so
    /// separators inside quoted text stay in the field. Only '\n' ends a row, so a '\r' before it
    /// stays at the end of the last field.
    /// </summary>
    public static List<List<string>> parseCSV(string csv)
    {
        List<List<string>> result = new List<List<string>>();
        List<string> current = new List<string>();
        int quoteMode = 0;
        int prevComma = 0;
        for (int i = 0; i < csv.Length; i++)
        {
            if (csv[i] == '"')
            {
                if (quoteMode == 0)
                {
                    quoteMode++;
                }
                else
                {
                    quoteMode--;
                }
            }
            else
            {
                if (quoteMode == 0)
                {
                    if (csv[i] == ',')
                    {
                        current.Add(StripQuotes(csv.Substring(prevComma, i - prevComma)));
                        prevComma = i + 1;
                    }
                    else
                    {
                        if (csv[i] == '\n')
                        {
                            current.Add(StripQuotes(csv.Substring(prevComma, i - prevComma)));
                            prevComma = i + 1;
                            result.Add(current);
                            current = new List<string>();
                        }
                    }
                }
            }
        }
        // The text after the last newline always becomes a final row; for text ending in a newline
        // that row is one empty field, which the row parsers reject by length.
        if (prevComma <= csv.Length)
        {
            current.Add(StripQuotes(csv.Substring(prevComma, csv.Length - prevComma)));
            result.Add(current);
        }
        return result;
    }

    /// <summary>
    /// Drops the first and last characters of a quoted field and turns each doubled quote into one:
    /// "a""b" becomes a"b. Fields not starting with a quote are returned unchanged.
    /// </summary>
    private static string StripQuotes(string input)
    {
        if (input.Length < 1 || input[0] != '"')
        {
            return input;
        }
        string result = string.Empty;
        bool wasDoubleQuote = false;
        for (int i = 1; i < input.Length - 1; i++)
        {
            string current = input[i].ToString();
            if (current == "\"")
            {
                if (wasDoubleQuote)
                {
                    result += current;
                }
                wasDoubleQuote = !wasDoubleQuote;
            }
            else
            {
                result += current;
            }
        }
        return result;
    }

    #endregion
}
