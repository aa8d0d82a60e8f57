using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region Other
public class MineManager : InGameSerializedSingleton<MineManager>
{
    public static TimeSpan GoldMineTimeLimit = new TimeSpan(1, 0, 0, 0);
    public const int heroicUnlockCostBase = 50;

    public class FriendsMineData
    {
        public string name;
        public int selectedMine;
        public int lastDeathMine;
        public int lastDeathDepth;
        public string fbId;
        public string gcId;
        public string fotoPath;

        public FriendsMineData(string playerName, int mine, int deathMine, int deathDepth, string fb, string gc, string foto)
        {
            name = playerName;
            selectedMine = mine;
            lastDeathMine = deathMine;
            lastDeathDepth = deathDepth;
            fbId = fb;
            gcId = gc;
            fotoPath = foto;
        }
    }

    public class MineDataToSave
    {
        public string selectedMine;
        public SerializableDictionary<string, bool> forceUnlocked;
        public SerializableDictionary<string, float> starsGained;
        public SerializableDictionary<string, int> totalyDigged;
        public SerializableDictionary<string, int> totalyDiggedAfterFirstComplete;
        public SerializableDictionary<string, int> totalyDiggedWon;
        public SerializableDictionary<string, int> totalyDiggedWonWithFlawless;
        public SerializableDictionary<string, DateTime> mineLimits;
        public SerializableDictionary<string, int> heroicUnlockCount;
        public string lastCompleteMine;
        public int lastShowStars;

        public int lastDeathMine;
        public int lastDeathDepth;
        public float starInLastDig;

        public int lastBonusCoins;

        public int lastStartedMine;
        public int unlockedTotal;
        public float avargeTryesBeforeSkip;

        public bool speedupWithoutMissTimeObject;
        public bool flawlessUPUPUP;
        public bool anyHeroic;
        public bool playHeroic;

        public DateTime lastAddCoinDate;
        public SerializableList<Vector3> showedCoinPos;
        public SerializableList<DateTime> showedCoinTime;
        public SerializableList<int> coinValue;

        public MineDataToSave()
        {
            selectedMine = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[0].name;
            forceUnlocked = new SerializableDictionary<string, bool>();
            starsGained = new SerializableDictionary<string, float>();

            mineLimits = new SerializableDictionary<string, DateTime>();

            totalyDigged = new SerializableDictionary<string, int>();
            totalyDiggedAfterFirstComplete = new SerializableDictionary<string, int>();
            totalyDiggedWon = new SerializableDictionary<string, int>();
            totalyDiggedWonWithFlawless = new SerializableDictionary<string, int>();

            showedCoinPos = new SerializableList<Vector3>();
            showedCoinTime = new SerializableList<DateTime>();
            coinValue = new SerializableList<int>();

            heroicUnlockCount = new SerializableDictionary<string, int>();

            lastCompleteMine = null;
            lastShowStars = 0;

            lastDeathMine = -1;
            starInLastDig = 0;

            lastBonusCoins = 0;

            lastStartedMine = 0;
            unlockedTotal = 1;

            speedupWithoutMissTimeObject = flawlessUPUPUP = false;
            playHeroic = false;
            anyHeroic = false;

            lastAddCoinDate = DateTime.UtcNow;
        }

        public bool isUnlocked(string name)
        {
            return forceUnlocked.ContainsKey(name) && forceUnlocked[name];
        }
    }

    private const int maxStarLevel = 3;

    public const int maxCoins = 7;
    public const int CoinValidDays = 2;
    public List<int> mineGates = new List<int>();
    
    #region Fields
    private MineDataToSave mineData;
    public MineDataToSave savedData { get { return mineData; } }
    public Action<DataForMine> dataChanged;

    public tk2dSpriteCollectionData bgCollection;

    public static string[] bgNames = new string[]{
        "BG-v1", 
        "BG-winter",
        "BG-alice",
        "BG-steam",
        "BG-v1",
        "BG-v1",
        "BG-v1",
        "BG-v1",
        "BG-v1",
    };
    
    public List<FriendsMineData> friendsMineData;
    [HideInInspector]
    public MineGateDialog mineGateDialog;


    public const int baseEventIndex = -99990;
    public DataForMine lastUnlockedMine {
        get {
            int result = 0;
            List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
            for (int i = 0; i < all.Count; i++) {
                if (all[i].mineLimitedType == DataForMine.MineLimitType.Unlimited && isMineUnlocked(all[i])) {
                    result = i;
                }
            }
            return all[result];
        }
    }

    public void checkCoinToShow() {
        DateTime now = DateTime.UtcNow;
        now = now.AddMinutes(savedData.lastAddCoinDate.Minute - now.Minute).AddSeconds(savedData.lastAddCoinDate.Second - now.Second);
        int hoursToAdd = (int)((now - savedData.lastAddCoinDate).TotalHours);

        List<int> needNewCoin = new List<int>();
        int needCoinCount = 0;
        for (int i = 0; i < maxCoins; i++) {
            while (savedData.showedCoinTime.Count <= i) {
                savedData.showedCoinTime.Add(DateTime.UtcNow);
            }
            if (savedData.showedCoinTime[i].AddDays(CoinValidDays) < DateTime.UtcNow) {
                needNewCoin.Add(i);
                if (savedData.showedCoinPos.Count > i) {
                    savedData.showedCoinPos[i] = Vector3.forward;
                }
                needCoinCount++;
                hoursToAdd++;
            } else if (i >= savedData.coinValue.Count || savedData.coinValue[i] < 0) {
                needNewCoin.Add(i);
                if (savedData.showedCoinPos.Count > i) {
                    savedData.showedCoinPos[i] = Vector3.forward;
                }
                needCoinCount++;
            }
        }
        for (int i = 0; hoursToAdd > 0 && needCoinCount > i; hoursToAdd--,i++) {

            int costBase = 190 + (5 * (getMineNum(lastUnlockedMine.mineIndex) + 1));
            int value = UnityEngine.Random.Range(Mathf.CeilToInt(costBase * 0.028f), Mathf.CeilToInt(costBase * 0.052f));
            if (savedData.coinValue.Count <= needNewCoin[i]) {
                savedData.coinValue.Add(value);
            } else {
                savedData.coinValue[needNewCoin[i]] = value;
            }
        }
        savedData.lastAddCoinDate = now;
    }


    public int addMapCoin(int index) {
        if (index < 0 || index >= savedData.coinValue.Count) {
            return -1;
        }
        
        int value = savedData.coinValue[index];

        if (value > 0) {
            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, value, true);
        }

        savedData.coinValue[index] = -1;
        if (index < savedData.showedCoinPos.Count) {
            savedData.showedCoinPos[index] = Vector3.forward;
        }

        Save();
        return value;
    }


    public void setCoinPos(Vector3 pos, int index) {
        while (index > savedData.showedCoinPos.Count) {
            savedData.showedCoinPos.Add(Vector3.forward);
        }
        if (index < savedData.showedCoinPos.Count) {
            savedData.showedCoinPos[index] = pos;
        } else {
            savedData.showedCoinPos.Add(pos);
        }


        while (index > savedData.showedCoinTime.Count) {
            savedData.showedCoinTime.Add(DateTime.UtcNow);
        }
        if (index < savedData.showedCoinTime.Count) {
            savedData.showedCoinTime[index] = DateTime.UtcNow;
        } else {
            savedData.showedCoinTime.Add(DateTime.UtcNow);
        }
        Save();
    }

    public void synchronizeMineState()
    {
        OnlineFeatures.Instance.synchronizeMineState(lastUnlockedMine.mineIndex, mineData.lastDeathMine, mineData.lastDeathDepth);
    }

    public void dieNow()
    {
        mineData.lastDeathMine = selectedMineData.mineIndex;
        mineData.lastDeathDepth = Mathf.FloorToInt(DepthController.Instance.DepthInThisDig);
        Save();
    }

    public DataForMine haveSelectSpecialMine(string mineName) {
        foreach (var mine in SpecialOfferManager.Instance.specialOfferMines) {
            if (mine.name == mineName) {
                return mine;
            }
        }
        return null;
    }

    protected override void Awake()
    {
        base.Awake();
        DataForMine mine = haveSelectSpecialMine(mineData.selectedMine);
        if (mine == null && !FunSingleton<MinesInstanceManager>.Instance.containReference(mineData.selectedMine))
        {
            mineData.selectedMine = lastUnlockedMine.name;
        }
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        for (int i = 0; i < all.Count; i++) {
            if (all[i].lockType == DataForMine.LockType.mineQuestAndStars) {
                mineGates.Add(all[i].mineIndex);
            }
        }
    }

    public override Type SerializeType
    {
        get { return typeof(MineDataToSave); }
    }

    public override object SerializedObject
    {
        get
        {
            return mineData;
        }
        set
        {
            if (value == null)
                mineData = (MineDataToSave)EmptySerializedObject;
            else
                mineData = (MineDataToSave)value;
        }
    }

    public override object EmptySerializedObject
    {
        get { return new MineDataToSave(); }
        set {}
    }

    DataForMine _selectedMine;

    public string selectedMineName
    {
        get {
            return mineData.selectedMine;
        }
    }

    public DataForMine getEventMine(int index) {
        return SpecialOfferManager.Instance.getSpecialMineFor(index);
    }

    public DataForMine selectedMineData
    {
        get
        {
            if (_selectedMine == null)
            {
                _selectedMine = haveSelectSpecialMine(mineData.selectedMine);
                if (_selectedMine == null) {
                    _selectedMine = FunSingleton<MinesInstanceManager>.Instance.GetReference(mineData.selectedMine);
                }
            }
            return _selectedMine;
        }
    }

    public int indexOfClaimedMinegate() {
        int stars = allGainedStars;

        List<DataForMine> mines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        int mineGateCount = -1;
        for (int i = 0; i < mines.Count; i++) {
            if (mines[i].lockType == DataForMine.LockType.mineQuestAndStars) {
                mineGateCount++;
                if (mines[i].unlockData2 > mineData.lastShowStars && isMineUnlocked(mines[i]) && !mineData.isUnlocked(mines[i].name)) 
                {
                    return mineGateCount;
                }
            }
        }
        return -1;
    }

    public int allAvailableStars
    {
        get {
            int minegateCount = 1;
            for (int i = 0; i < mineGates.Count; i++) {
                if (!canShowMinegate(i)) {
                    minegateCount++;
                }
            }
            return minegateCount * 60;
        }
    }

    public int allGainedStars
    {
        get {
            int d = 0;
            List<DataForMine> mines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
            for (int i = 0; i < mines.Count; i++) {
                if (mines[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
                    int mineStars = Mathf.Min(Mathf.FloorToInt(starsForMine(mines[i].name)), 4);
                    if (mineStars > 0)
                    {
                        d += (mineStars - 1);
                    }
                }
            }
            return d;
        }
    }
    public void SaveImmediately() {
        Save();
    }

    public string mineQuestDescription {
        get {
            int questNumber = 0;
            if (selectedMineData.mineSpecial == DataForMine.MineType.Speed) {
                questNumber++;
            }
            if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime) {
                questNumber += 2;
            }

            return string.Format(Language.Get(questNumber.ToString("'starQuest_'0")), selectedMineData.mineDepth, selectedMineData.mineTime);
        }
    }

    public string mineQuestProgressDescription
    {
        get {
            int questNumber = 0;
            if (selectedMineData.mineSpecial == DataForMine.MineType.Speed) {
                questNumber++;
            }
            if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime) {
                questNumber += 2;
                return string.Format(Language.Get(questNumber.ToString("'starQuest_'0")), selectedMineData.mineDepth, selectedMineData.mineTime);
            }
            return string.Format(Language.Get(questNumber.ToString("'starQuest_'0")), selectedMineData.mineDepth, selectedMineData.mineTime) + string.Format(" ({1} / {0})", selectedMineData.mineDepth, Mathf.Floor(DepthController.Instance.DepthInThisDig));
        }
    }

    public float starsForActualMine
    {
        get
        {
            return starsForMine(selectedMineName);
        }
    }

    public int getActualMineMultiplier {
        get {
            if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.Unlimited) {
                int mineNum = 1;
                List<DataForMine> allMines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
                for (int i = 0; i < allMines.Count && i < selectedMineData.mineIndex; i++) {
                    if (allMines[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
                        mineNum++;
                    }
                }
                return mineNum;
            } else if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime) {
                return 20 * ((int)selectedMineData.mineBGType + 1);
            }

            return 1;
        }
    }

    public int getMineNum(int mine) {
        if (mine < 0) {
            return -1;
        }
        int mineNum = 0;
        List<DataForMine> allMines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        if (allMines[mine].mineLimitedType != DataForMine.MineLimitType.Unlimited) {
            return -1;
        }
        for (int i = 0; i < allMines.Count && i < mine; i++) {
            if (allMines[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
                mineNum++;
            }
        }
        return mineNum;
    }

    public float getCompletedFract(int starNum) {
        if (!mineData.starsGained.ContainsKey(selectedMineName)) {
            return 0;
        }
        return Mathf.Clamp01(mineData.starsGained[selectedMineName] - starNum);
    }

    public float starInlastDig {
        get { return mineData.starInLastDig; }
        set { mineData.starInLastDig = value; }
    }

    public int lastBonusCoins
    {
        get
        {
            int value = mineData.lastBonusCoins;
            if (value < 0) {
                value = -value;
            }
            return value;
        }
        set { mineData.lastBonusCoins = value; }
    }

    public void saveBonusCoins()
    {
        if (mineData.lastBonusCoins > 0)
        {
            SpecialInvetory.Instance.AddSessionNoCheck(SpecialInvetory.Instance.CoinItem, mineData.lastBonusCoins);
            mineData.lastBonusCoins = -mineData.lastBonusCoins;
            SaveImmediately();
        }
    }

    public int totaliDiggedInMine(string mineName)
    {
        if (mineData.totalyDigged.ContainsKey(mineName))
        {
            return mineData.totalyDigged[mineName];
        }
        return 0;
    }

    public int totalFlawlessMines
    {
        get { return mineData.totalyDiggedWonWithFlawless.Count; }
    }

    public bool flawlessedUPUPUp {
        get { return mineData.flawlessUPUPUP; }
    }

    public static int adaptiveRound(int value)
    {
        int power = 1;
        while (value > 10)
        {
            power *= 10;
            value /= 10;
        }
        return value * power;
    }

    private void OnGameEnd()
    {
        int mineNum = getMineNum(selectedMineData.mineIndex) + 1;
        float stars = 0;
        if (mineData.starsGained.ContainsKey(selectedMineName)) {
            stars = mineData.starsGained[selectedMineName];
        }
        if (mineData.totalyDigged.ContainsKey(selectedMineName))
        {
            mineData.totalyDigged[selectedMineName]++;
        }
        else
        {
            mineData.totalyDigged.Add(selectedMineName, 1);
        }
        bool wasNotComplete = stars <= 0;
        if (!wasNotComplete)
        {
            if (mineData.totalyDiggedAfterFirstComplete.ContainsKey(selectedMineName))
                mineData.totalyDiggedAfterFirstComplete[selectedMineName]++;
            else
                mineData.totalyDiggedAfterFirstComplete.Add(selectedMineName, 1);
        }
        else if (!mineData.totalyDiggedAfterFirstComplete.ContainsKey(selectedMineName))
        {
            mineData.totalyDiggedAfterFirstComplete.Add(selectedMineName, 0);
        }

        if (isNowComplete && selectedMineData.mineLimitedType != DataForMine.MineLimitType.PerTime)
        {
            stars = 1;
            if (mineData.totalyDiggedWon.ContainsKey(selectedMineName))
            {
                mineData.totalyDiggedWon[selectedMineName]++;
            }
            else
            {
                mineData.totalyDiggedWon.Add(selectedMineName, 1);
            }

            if (selectedMineData.mineSpecial == DataForMine.MineType.Speed && speedupGeneratedNotTaken == 0) {
                mineData.speedupWithoutMissTimeObject = true;
            }

            if (isFlawless)
            {
                if (mineData.totalyDiggedWonWithFlawless.ContainsKey(selectedMineName))
                {
                    mineData.totalyDiggedWonWithFlawless[selectedMineName]++;
                }
                else
                {
                    mineData.totalyDiggedWonWithFlawless.Add(selectedMineName, 1);
                }
                if (selectedMineData.mineSpecial == DataForMine.MineType.UpUpUp) {
                    mineData.flawlessUPUPUP = true;
                }
            }
        }
        else
        {
            stars = 0;
            if (!mineData.totalyDiggedWon.ContainsKey(selectedMineName))
            {
                mineData.totalyDiggedWon.Add(selectedMineName, 0);
            }
        }

        float lastStar = 0;
        for (int i = 0; i < maxStarLevel && stars >= (i + 1); i++)
        {
            float currentStar = ScoreManager.Instance.canShowStar(selectedMineData, i);
            float threshold = (ScoreManager.Instance.digScore - lastStar) / (currentStar - lastStar);
            if (threshold > 1) threshold = 1;
            stars += threshold;
            lastStar = currentStar;
        }

        if (stars > 1)
        {
            int multiplier = 10;
            int mineNumMultiplier = getActualMineMultiplier;
            if (mineNumMultiplier < 10)
            {
                multiplier = 20;
            }
            else if (mineNumMultiplier < 20)
            {
                multiplier = 13;
            }
            else if (mineNumMultiplier > 40)
            {
                multiplier = 8;
            }

            lastBonusCoins = Mathf.FloorToInt(stars - 1) * multiplier * mineNumMultiplier;
            if (isHeroic && isNowComplete) {
                lastBonusCoins = 9 * multiplier * mineNumMultiplier;
                stars = 5;
            }
        }
        else
        {
            lastBonusCoins = 0;
        }

        if (mineData.starsGained.ContainsKey(selectedMineName))
        {
            if (mineData.starsGained[selectedMineName] < stars)
            {
                mineData.starsGained[selectedMineName] = stars;
            }
        } else {
            mineData.starsGained.Add(selectedMineName, stars);
        }
        starInlastDig = stars;
        wasNotComplete = wasNotComplete && stars > 0;
        
        if (stars > 0)
        {
            InGameSerializedSingleton<TutorialProgressManager>.Instance.finishMine();
            if (isHeroic)
            {
                Dictionary<string, object> args = new Dictionary<string, object>() { { "description", string.Format(Language.Get("open_graph_mine_heroic"), mineNum) } };
                OnlineFeatures.Instance.commonOpengraphAction(9, args);
            }
            else
            {
                Dictionary<string, object> args = new Dictionary<string, object>() { { "description", string.Format(Language.Get("open_graph_mine"), mineNum) } };
                OnlineFeatures.Instance.commonOpengraphAction(6, args);
                if (stars >= 4)
                {
                    args.Clear();
                    args.Add("description", string.Format(Language.Get("open_graph_mine_stars"), mineNum));
                    OnlineFeatures.Instance.commonOpengraphAction(7, args);
                }
            }
        }
        TrophyManager.Instance.checkTrophy(TrophyType.Classic, TrophyType.Quest, TrophyType.Special);
        if (wasNotComplete)
        {
            mineData.lastCompleteMine = mineData.selectedMine;
        }
    }

    public float starsForMine(string mineName)
    {
        if (mineData.starsGained.ContainsKey(mineName))
        {
            return mineData.starsGained[mineName];
        }
        return 0;
    }

    public TimeSpan getLockTime(DataForMine mine)
    {
        return GoldMineTimeLimit.Subtract(DateTime.Now.Subtract(mineData.mineLimits[mine.name]));
    }

    public bool isNotTemporaryLocked(DataForMine mine, bool heroic = false)
    {
        if (mine.mineLimitedType == DataForMine.MineLimitType.PerTime || heroic)
        {
            if (mineData.mineLimits.ContainsKey(mine.name))
            {
                if (mineData.mineLimits[mine.name].Second < 1)
                {
                    if (DateTime.Now < mineData.mineLimits[mine.name].Add(GoldMineTimeLimit))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        return true;
    }

    public void forceSetSelectedMine(DataForMine mine) {
        mineData.lastCompleteMine = null;
        mineData.selectedMine = mine.name;
        Save();
        _selectedMine = mine; 
    }

    public bool selectMine(DataForMine mine)
    {
        if (mine.name == mineData.selectedMine)
        {
            UnityEngine.Debug.LogWarning("try enter to mine where alredy be");
            return false;
        }
        mineData.lastCompleteMine = null;
        mineData.selectedMine = mine.name;
        Save();
        _selectedMine = null;
        MinemapSetter.anyPotentialChange();
        return true;
    }

    public bool checkIfMineGated(DataForMine mine)
    { 
        return mine.lockType == DataForMine.LockType.mineQuestAndStars && starsForMine(FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mine.unlockLevel].name) >= 1;
    }

    public DataForMine getMineDataByDisplayedMineNum(int mineNum) {
        int mineCountInDisplay = 0;
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        for (int i = 0; i < all.Count; i++) {
            if (all[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
                mineCountInDisplay++;
                if (mineCountInDisplay == mineNum) {
                    return all[i];
                }
            }
        }
        return all[0];
    }

    public bool isMineUnlocked(int mineNum) {
        if (mineNum < 1) {
            return true;
        }
        return isMineUnlocked(getMineDataByDisplayedMineNum(mineNum));
    }

    public bool isMineBuyUnlocked(DataForMine mine) {
       return mineData.isUnlocked(mine.name);
    }

    public bool isMineUnlocked(DataForMine mine)
    {
        if (mine.lockType == DataForMine.LockType.notInAlpha) {
            return false;
        }

        bool temp = (mine.lockType == DataForMine.LockType.free || 
                    (mine.lockType == DataForMine.LockType.levelLock && LevelManager.Instance.CurrentLevel >= mine.unlockLevel) || 
                    (mine.lockType == DataForMine.LockType.mineQuestLock && (starsForMine(FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mine.unlockLevel].name) >= 1 || mineData.isUnlocked(mine.name))) ||
                    (mine.lockType == DataForMine.LockType.mineQuestAndStars && starsForMine(FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mine.unlockLevel].name) >= 1 && (allGainedStars >= mine.unlockData2 || mineData.isUnlocked(mine.name))));
        return temp;
    }

    public List<InventoryItemIngredient> lastUnlockedIngredients(int notRare, int ultraRare, int minTotal, bool onlyRare = false)
    {
        HashSet<string> allIngredients = new HashSet<string>();
        List<List<InventoryItemIngredient>> notUltraRareIngr = new List<List<InventoryItemIngredient>>();
        List<List<InventoryItemIngredient>> ultraRareIngr = new List<List<InventoryItemIngredient>>();
        List<InventoryItemIngredient> allAlwaysInShow = ResourcesManager.Instance.getAllIngredients();
        List<InventoryItemIngredient> result = new List<InventoryItemIngredient>();

        for (int i = 0; i < allAlwaysInShow.Count; i++)
        {
            if (allAlwaysInShow[i].alwaysInShop)
            {
                if (allAlwaysInShow[i].itemRarity > 0 || !onlyRare)
                {
                    allIngredients.Add(allAlwaysInShow[i].name);
                    result.Add(allAlwaysInShow[i]);
                }
            }
        }

        List<DataForMine> mines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        for (int m = 0; m < mines.Count; m++)
        {
            if (mines[m].mineLimitedType == DataForMine.MineLimitType.PerTime) {
                continue;
            }
            List<InventoryItemIngredient> minesIngrs = null;
            List<InventoryItemIngredient> minesIngrsUltra = null; 
            if (!isMineUnlocked(mines[m])) 
            {
                break;
            }
            List<DataForMine.IngredientToGenerate> mineIngrs = mines[m].allowedIngredient;
            foreach (DataForMine.IngredientToGenerate ing in mineIngrs)
            {
                 if (!allIngredients.Contains(ing.name))
                 {
                     allIngredients.Add(ing.name);
                     InventoryItemIngredient item = ResourcesManager.Instance.getIngredientByName(ing.name);
                     if (item.itemRarity > 1)
                     {
                         if (minesIngrsUltra == null)
                         {
                             minesIngrsUltra = new List<InventoryItemIngredient>();
                         }
                         minesIngrsUltra.Add(item);
                     }
                     else if (item.itemRarity > 0 || !onlyRare)
                     {
                         if (minesIngrs == null)
                         {
                             minesIngrs = new List<InventoryItemIngredient>();
                         }
                         minesIngrs.Add(item);
                     }
                 }
            }

            if (minesIngrs != null) notUltraRareIngr.Add(minesIngrs);
            if (minesIngrsUltra != null) ultraRareIngr.Add(minesIngrsUltra);
        }

        List<InventoryItemIngredient> lastUnlock = new List<InventoryItemIngredient>();
        for (int i = ultraRareIngr.Count - 1; i >= 0 && lastUnlock.Count < ultraRare; i--)
        {
            lastUnlock.AddRange(ultraRareIngr[i]);
        }
        for (int i = notUltraRareIngr.Count - 1; i >= 0 && lastUnlock.Count < (ultraRare + notRare); i--)
        {
            lastUnlock.AddRange(notUltraRareIngr[i]);
        }
        if (lastUnlock.Count < minTotal)
        {
            lastUnlock.AddRange(result);
        }
        return lastUnlock;
    }

    private int maxcountByRarity(int rarity) {
        switch (rarity)
        {
            case 1:
                return 3;
            case 2:
                return 1;
            default:
                return -1;
        }
    }

    private void preparEventMine(DataForMine mine) {
        mine.allowedIngredient.Clear();
        List<InventoryItemIngredient> ings = lastUnlockedIngredients(5, 1, 3);
        for (int i = 0; i < ings.Count; i++) {
            mine.allowedIngredient.Add(new DataForMine.IngredientToGenerate(ings[i].name, 100 - 25 * ings[i].itemRarity, maxcountByRarity(ings[i].itemRarity), false));
        }
    }

    public int unlockCost(DataForMine mine, bool heroic) {
        if (heroic && isMineUnlocked(mine) && !isNotTemporaryLocked(mine, heroic))
        {
            int count = 0;
            if (mineData.heroicUnlockCount.ContainsKey(mine.name)) { 
                count = mineData.heroicUnlockCount[mine.name];
            }
            int coef = Mathf.Min(Mathf.RoundToInt(Mathf.Pow(2, count)), 10);
            return coef * heroicUnlockCostBase;
        }

        if (mine.lockType == DataForMine.LockType.crystalLock)
        {
            return mine.crystalCost;
        }
        if (mine.lockType == DataForMine.LockType.levelLock)
        {
            return mine.crystalCost;
        }
        if (mine.lockType == DataForMine.LockType.machinePartLock)
        {
            return mine.crystalCost;
        }
        if (mine.lockType == DataForMine.LockType.notInAlpha) {
            #if UNITY_EDITOR
            return mine.crystalCost;
            #endif
            return -1;
        }
        if (mine.lockType == DataForMine.LockType.mineQuestLock)
        {
            if (mine.mineLimitedType == DataForMine.MineLimitType.PerTime)
            {
                int count = 0;
                if (mineData.heroicUnlockCount.ContainsKey(mine.name))
                {
                    count = mineData.heroicUnlockCount[mine.name];
                }
                int coef = Mathf.Min(Mathf.RoundToInt(Mathf.Pow(2, count)), 10);
                return coef * mine.crystalCost;
            }
            int unlockPrice = mineData.unlockedTotal * mineData.unlockedTotal * 2 + heroicUnlockCostBase;
            if (unlockPrice > 1000) {
                unlockPrice = 1000;
            }
            return unlockPrice;
        }

        if (mine.lockType == DataForMine.LockType.mineQuestAndStars) {
            return mine.crystalCost;
        }

        return mine.crystalCost;
    }

    public int getMinegateInxexForMine(int mineIndex) {
        List<DataForMine> mines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        int minegateIndex = -1;
        for (int i = 0; i < mines.Count && i <= mineIndex; i++) {
            if (mines[i].lockType == DataForMine.LockType.mineQuestAndStars) {
                minegateIndex++;
            }
        }
        return minegateIndex;
    }

    public bool canShowHeroic(DataForMine data) {
        return data.mineLimitedType == DataForMine.MineLimitType.Unlimited;
    }

    public bool canShowMinegate(int index) {
        if (mineGates.Count <= index || index < 0) {
            return false;
        }
        DataForMine mine = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mineGates[index]];
        if (mine.lockType != DataForMine.LockType.mineQuestAndStars) {
            UnityEngine.Debug.LogError("try show mine gate for not gated mine");
            return false;
        }
        return mine.unlockData2 > savedData.lastShowStars && !mineData.isUnlocked(mine.name);
    }

    public int getMineIndexForMinegate(int index) {
        if (index < 0)
        {
            return -1;
        }
        return mineGates[index];
    }

    public DataForMine getMineForMinegate(int index) {
        return FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mineGates[index]];
    }

    public int worldUnlockMineNum(DataForMine mine) {
        if (mine.lockType != DataForMine.LockType.mineQuestAndStars) {
            return -2;
        }
        if (starsForMine(FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mine.unlockLevel].name) >= 1) {
            return -3;
        }

        DataForMine.MineBG bg = mine.mineBGType;
        if (bg < DataForMine.MineBG.bg1) {
            return -1;
        }
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        int mineCountInDisplay = -1;
        for (int i = 0; i < all.Count && all[i].mineBGType < bg; i++) {
            if (all[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
                mineCountInDisplay++;
            }
        }
        return mineCountInDisplay;
    }

    public void tryOpenMinegate(DataForMine playMine) {
        if (isMineUnlocked(playMine)) {
            return;
        }
        int stars = allGainedStars;
        if (stars < playMine.unlockData2) {
            mineGateDialog.showForMine(playMine, stars);
            return;
        }

        DialogGui.Instance.showWithMineDialog(Language.Get("Mine_world_lock"), string.Format(Language.Get("Mine_lock_quest"), getMineNum(playMine.unlockLevel) + 1), Language.Get("OK"), null, null, null, null, MinemapSetter.mineSpriteNames[(int)playMine.mineType], "menu-map-lock-blue");
    }

    public void tryPlayMine(DataForMine playMine = null, bool fromMinegate = false) 
    {
        if (playMine == null) {
            playMine = selectedMineData;
        }
        if (playMine.mineIndex < baseEventIndex) {
            if (!SpecialOfferManager.Instance.isMineValid(playMine.mineIndex)) {
                DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("event_expired"), Language.Get("OK"), false, null, null);
                return;
            }
            int minegate = -1 - (playMine.mineIndex - baseEventIndex);
            if (minegate >= 1) {
                DataForMine minegateMine = getMineForMinegate(minegate - 1);
                playMine.lockType = minegateMine.lockType;
                playMine.unlockLevel = minegateMine.unlockLevel;
                playMine.unlockData2 = minegateMine.unlockData2;
                playMine.crystalCost = minegateMine.crystalCost;
            }
            preparEventMine(playMine);
        }

        if (isMineUnlocked(playMine))
        {
            selectMine(playMine);
            ScreenGuiContainer.Instance.BoosterScreen.Show();
        }
        else if (playMine.lockType == DataForMine.LockType.mineQuestLock || playMine.lockType == DataForMine.LockType.mineQuestAndStars && starsForMine(FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[playMine.unlockLevel].name) <= 0)
        {
            if (fromMinegate) {
                tryOpenMinegate(playMine);
                return;
            }
            int cost = -1;
            if (lastStartedMine > 2 && playMine.mineLimitedType != DataForMine.MineLimitType.PerTime && playMine.lockType != DataForMine.LockType.mineQuestAndStars && isMineUnlocked(getPrevMine(playMine))) {
                cost = unlockCost(playMine, false);
            }
            DialogGui.Instance.showWithMineDialog(Language.Get("Mine_lock_title"), string.Format(Language.Get("Mine_lock_quest"), getMineNum(playMine.unlockLevel) + 1), Language.Get("OK"), null, null, unlockLockedMine, playMine, MinemapSetter.mineSpriteNames[(int)playMine.mineType], "menu-map-lock-blue", cost);
        }
        else if (playMine.lockType == DataForMine.LockType.mineQuestAndStars)
        {
            tryOpenMinegate(playMine);
        }
        else
        {
            if (playMine.lockType == DataForMine.LockType.notInAlpha) {
                DialogGui.Instance.showNotInAlpha();
            } else {
                DialogGui.Instance.showTextAndOneButtons(Language.Get("Mine_lock_title"), false, "MINE LOCKED", "OK", true);
            }
        }
    }

    public void unlockLockedMine(object obj)
    {
        if (obj is DataForMine) {
            unlockAndPay((DataForMine)obj, false);
        }
    }

    public bool unlockAndPay(DataForMine mine, bool heroic)
    {
        if (isMineUnlocked(mine))
        {
            if (!isNotTemporaryLocked(mine, heroic))
            {
                int crystalCost = unlockCost(mine, heroic);
                if (SpecialInvetory.Instance.canPayCrystals(crystalCost))
                {
                    EgameStart.uploadEvent("Unlock_Map");
                    SpecialInvetory.Instance.logSpendCrystals("reopen mine", crystalCost);
                    SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, crystalCost);
                    mineData.mineLimits[mine.name] = mineData.mineLimits[mine.name].AddSeconds(1);
                    mineData.heroicUnlockCount[mine.name]++;
                    UnityEngine.Debug.LogErrorFormat("reopen mine count {0} for time {1}", mineData.heroicUnlockCount[mine.name], mineData.mineLimits[mine.name]);
                    if (dataChanged != null)
                    {
                        dataChanged(mine);
                    }
                    Save();
                    return true;
                }
                return false;
            }
        }
        else
        {
            int crystalCost = unlockCost(mine, heroic);
            if (SpecialInvetory.Instance.canPayCrystals(crystalCost))
            {
                if (mineData.forceUnlocked.ContainsKey(mine.name))
                {
                    mineData.forceUnlocked[mine.name] = true;
                }
                else
                {
                    mineData.forceUnlocked.Add(mine.name, true);
                }
                if (mine.lockType == DataForMine.LockType.mineQuestLock) {
                    DataForMine unlocker = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[mine.unlockLevel];
                    mineData.avargeTryesBeforeSkip = (mineData.avargeTryesBeforeSkip * mineData.unlockedTotal + (mineData.totalyDigged.ContainsKey(unlocker.name) ? mineData.totalyDigged[unlocker.name] : 0)) / (mineData.unlockedTotal + 1);

                    mineData.unlockedTotal++;
                    unlocker.registerAllItems();

                    int mineNum = getMineNum(unlocker.mineIndex);
                    if (mineData.lastStartedMine < mineNum)
                    {
                        mineData.lastStartedMine = mineNum;
                    }
                    SpecialInvetory.Instance.Add("mine-skip-spent", crystalCost);
                    SpecialInvetory.Instance.logSpendCrystals("unlock mine", crystalCost);
                }
                if (mine.lockType == DataForMine.LockType.mineQuestAndStars) {
                    SpecialInvetory.Instance.Add("unlock world", crystalCost);
                    SpecialInvetory.Instance.logSpendCrystals("unlock world", crystalCost);
                }
                SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, crystalCost);
                if (dataChanged != null)
                {
                    dataChanged(mine);
                }
                Save();
                return true;
            }
        }
        return false;
    }

    public void clearUnlock(DataForMine mine) {
        if (mineData.forceUnlocked.ContainsKey(mine.name))
        {
            mineData.forceUnlocked[mine.name] = false;
        }
        if (mineData.mineLimits.ContainsKey(mine.name)) {
            mineData.mineLimits[mine.name] = DateTime.MinValue;
        }
        if (dataChanged != null)
        {
            dataChanged(mine);
        }
        Save();
    }

    public void setUnlocked(DataForMine mine) {
        if (mine.mineIndex < baseEventIndex) {//event specified
            int bg = (int)mine.mineBGType;
            if (bg > 0) {
                DataForMine parentMine = getMineForMinegate(bg - 1);
                if (mineData.forceUnlocked.ContainsKey(parentMine.name)) {
                    mineData.forceUnlocked[parentMine.name] = true;
                } else {
                    mineData.forceUnlocked.Add(parentMine.name, true);
                }
            }            
        } else {
            if (mineData.forceUnlocked.ContainsKey(mine.name)) {
                mineData.forceUnlocked[mine.name] = true;
            } else {
                mineData.forceUnlocked.Add(mine.name, true);
            }
        }
        if (dataChanged != null) {
            dataChanged(mine);
        }
        Save();
    }

    public int lastStartedMine
    {
        get { return mineData.lastStartedMine; }
    }
    bool isFlawless;
    public DownloadProgressDisplayerd downloadProgresser;
    public void digPreset(bool flawless)
    {
        Coin.chanceToSpecial = selectedMineData.chanceToSpecialCoins;
        int currentMineNum = getMineNum(selectedMineData.mineIndex);
        if (mineData.lastStartedMine < currentMineNum)
        {
            mineData.lastStartedMine = currentMineNum;
        }
        if (!flawless)
        {
            speedupGeneratedNotTaken = 0;
        }
        isFlawless = flawless;
    }

    
    
    public DataForMine getMineDataByNum(int num)
    {
        return FunSingleton<MinesInstanceManager>.Instance.GetAllReferences()[num];
    }

    public void setDataByFlawlessMine() {
        GameController.Instance.GeneratorItemsStyle2.mineData = FunSingleton<MinesInstanceManager>.Instance.flawlessMine;

        DepthController.Instance.sizeChangeLimit[0] = int.MaxValue;

        for (int i = 0; i < _selectedMine.addLineAfterMeters.Count; i++)
        {
            DepthController.Instance.sizeChangeLimit[i] = _selectedMine.addLineAfterMeters[i];
            DepthController.Instance.sizeChangeLimit[i + 1] = int.MaxValue;
        }

        ToolsGameObject.BroadcastAll("OnMineSelected");
    }

    private static Vector3 showPos = new Vector3(0, 0, -300);
    #endregion

#region Properties
    public bool isHeroic {
        get { return savedData.playHeroic; }
    }

    public bool anyheroicPlayed {
        get { return savedData.anyHeroic; }
        set {
            if (savedData.anyHeroic != value) {
                savedData.anyHeroic = value;
                Save();
            }
        }
    }

    public bool isBGSelected
    {
        get { return lastSelected != DataForMine.MineBG.notSelected; }
    }

    private DataForMine.MineBG lastSelected;
    public int speedupGeneratedNotTaken;
    public IEnumerator setBG(bool force)
    {
        DataForMine.MineBG toSelect = selectedMineData.mineBGType;
        for (DataForMine.MineBG temp = DataForMine.MineBG.bg1; temp < toSelect; temp++)
        {
            if (bgNames[(int)temp] == bgNames[(int)toSelect]) {
                toSelect = temp;
            }
        }



        if (ParticlesPlayer.particlePlayer.needLoadSounds(selectedMineData)) {
            yield return StartCoroutine(ParticlesPlayer.particlePlayer.loadAndStart(false));
        }

        canFinishSetBG = true;
        if (lastSelected == toSelect && !force) {
            yield break;
        }
        GuiManager.Instance.LockInput();
        if (lastSelected != DataForMine.MineBG.notSelected && lastSelected != toSelect) {
            for (int i = 0; i < bgCollection.textures.Length; i++) {
                if (i == 0) {
                    bgCollection.textures[i] = null;
                    if (bgCollection.materials[i].mainTexture != null) {
                        if (lastSelected == DataForMine.MineBG.ClassicFirstWorld) {
                            Resources.UnloadAsset(bgCollection.materials[i].mainTexture);
                            bgCollection.materials[i].mainTexture = null;
                        } else {
                            ResourcesManager.Instance.unloadBundleForWorld(lastSelected);
                            bgCollection.materials[i].mainTexture = null;
                        }
                    }
                }
            }
        }
        yield return null;
        for (int i = 0; i < bgCollection.textures.Length; i++) {
            if (i == 0)
            {
                if (toSelect == DataForMine.MineBG.ClassicFirstWorld && lastSelected != toSelect)
                {
                    bgCollection.materials[i].mainTexture = Resources.Load(bgNames[(int)toSelect], typeof(Texture2D)) as Texture2D;
                }
                else
                {
                    int downloadStatus = lastSelected != toSelect ? ResourcesManager.Instance.loadTextureForWorld(toSelect, force) : 1;
                    bool needSounds = ParticlesPlayer.particlePlayer.needLoadSounds(selectedMineData);
                    if (force) {
                        if (downloadStatus < 0 || needSounds) {
                            canFinishSetBG = false;
                        }
                    }
                    while ((force && downloadStatus < 1) || (!force && (downloadStatus == 0 || downloadStatus == -4) && !needSounds) || (force && downloadStatus < 100 && needSounds))
                    {

                        if (ParticlesPlayer.particlePlayer.needLoadSounds(selectedMineData)) {
                            StartCoroutine(ParticlesPlayer.particlePlayer.loadAndStart(force));
                        }
                        if (downloadStatus == -6 || downloadStatus == -5 || ParticlesPlayer.particlePlayer.soundLoadProgress > 0)
                        {
                            ResourcesManager.Instance.checkTextureLoading(toSelect, true);
                            downloadProgresser.showForWorld(toSelect, showPos);

                            downloadStatus -= 7;
                        }
                        float progress = 0;

                        do
                        {
                            yield return null;
                            progress = ResourcesManager.Instance.checkTextureLoading(toSelect, false);
                            if (progress < 0)
                            {
                                DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("download_failed"), Language.Get("OK"), true, null, null);
                                downloadStatus = 100;
                                canFinishSetBG = true;
                                break;
                            }
                        } while (progress < 150);
                        
                        if (force) {
                            while (ParticlesPlayer.particlePlayer.soundLoadProgress > 0)
                            {
                                yield return null;
                            }
                        }

                        if (downloadStatus < 1)
                        {
                            DialogGui.Instance.Hide();
                            downloadStatus = ResourcesManager.Instance.loadTextureForWorld(toSelect, force);
                            if (downloadStatus == -50)
                            {
                                downloadStatus = 1;
                            }
                        }

                        needSounds = ParticlesPlayer.particlePlayer.needLoadSounds(selectedMineData);
                    }

                    downloadProgresser.hide();

                    if (toSelect != lastSelected) {
                        bgCollection.materials[i].mainTexture = ResourcesManager.Instance.getTextureForWorld(toSelect, bgNames[(int)toSelect]);
                    }
                }
                bgCollection.textures[i] = bgCollection.materials[i].mainTexture;
                if (bgCollection.textures[i] != null)
                {
                    lastSelected = toSelect;
                }
                else
                {
                    lastSelected = DataForMine.MineBG.notSelected;
                }
                if (!canFinishSetBG && toSelect == DataForMine.MineBG.ClassicFirstWorld && ParticlesPlayer.particlePlayer.needLoadSounds(selectedMineData)) {
                    i--;
                }
            }
            
        }
        GuiManager.Instance.UnlockInput();

        if (!canFinishSetBG)
        {
            DialogGui.Instance.showTextAndOneButtons(Language.Get("DOWNLOAD COMPLETE"), true, Language.Get("content_downloaded_start_dig_ok"), Language.Get("DIG NOW"), true, digNow, null, true);
            yield return new WaitForSeconds(0.15f);
            while (DialogGui.Instance.IsShowed)
            {
                yield return null;
            }
        }
    }

    private void digNow(object obj) {
        canFinishSetBG = true;
    }

    public bool canFinishSetBG = true;
    public void setDatasBySelectedMine(bool heroic)
    {
        savedData.playHeroic = heroic;
        if ((LevelManager.Instance.CurrentLevel < 5 && selectedMineData.mineIndex < 5))
        {
            Diamond.diamondProbabilityInShape = 75;
            AttributeAffectedProbabilityPool.crystalProbabilityMultiplayer = 6;
        }
        else
        {
            Diamond.diamondProbabilityInShape = 10;
            AttributeAffectedProbabilityPool.crystalProbabilityMultiplayer = 1;
        }

        WormBody.bodyCount = selectedMineData.wormLength;
        WormBody.speedInGame = _selectedMine.wormSpeedInGame;
        
        if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime || heroic) {
            DateTime currentDateTime = DateTime.Now;
            currentDateTime = currentDateTime.AddMilliseconds(-currentDateTime.Millisecond).AddSeconds(-currentDateTime.Second);
            currentDateTime = currentDateTime.AddMinutes(-currentDateTime.Minute).AddHours(-currentDateTime.Hour);
            int count = 0;
            if (mineData.mineLimits.ContainsKey(selectedMineName)) {
                if (mineData.mineLimits[selectedMineName].Subtract(currentDateTime).TotalSeconds > 0.5) {
                    UnityEngine.Debug.LogError("same time, try let count");
                    if (mineData.heroicUnlockCount.ContainsKey(selectedMineName)) {
                        count = mineData.heroicUnlockCount[selectedMineName];
                        UnityEngine.Debug.LogFormat("count is {0}", count);
                    }
                }
                UnityEngine.Debug.LogFormat("{0}\n{1}\n{2}", mineData.mineLimits[selectedMineName], currentDateTime, mineData.mineLimits[selectedMineName].Subtract(currentDateTime).TotalSeconds);
                mineData.mineLimits[selectedMineName] = currentDateTime;
            } else {
                mineData.mineLimits.Add(selectedMineName, currentDateTime);
                UnityEngine.Debug.LogError("not contain time");
            }
            if (mineData.heroicUnlockCount.ContainsKey(selectedMineName))
            {
                mineData.heroicUnlockCount[selectedMineName] = count;
            }
            else
            {
                mineData.heroicUnlockCount.Add(selectedMineName, count);
            }
        }

        GameController.Instance.GeneratorItemsStyle2.mineData = _selectedMine;

        DepthController.Instance.sizeChangeLimit[0] = int.MaxValue;

        for (int i = 0; i < _selectedMine.addLineAfterMeters.Count; i++)
        {
            DepthController.Instance.sizeChangeLimit[i] = _selectedMine.addLineAfterMeters[i];
            DepthController.Instance.sizeChangeLimit[i + 1] = int.MaxValue;
        }

        ToolsGameObject.BroadcastAll("OnMineSelected");
    }

    public void setMineAndShowWOAnim(DataForMine mine)
    {
        if (isMineUnlocked(mine))
        {
            selectMine(mine);
        }
        else
        {
            tryPlayMine(mine);
        } 
        mineData.lastCompleteMine = null;
    }

    public bool animHead() {
        return mineData.lastCompleteMine == mineData.selectedMine;
    }

    public bool speedupWOmiss {
        get { return mineData.speedupWithoutMissTimeObject; }
    }
	
    public DataForMine getPrevMine(DataForMine mine)
    {
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        int index = mine.mineIndex - 1;
        while (index >= 0)
        {
            if (all[index].mineLimitedType == DataForMine.MineLimitType.Unlimited)
            {
                return all[index];
            }
            index--;
        }
        return all[0];
    }

    public DataForMine getnextMine(DataForMine myMine)
    {
        int index = myMine.mineIndex + 1;
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        while (index < all.Count)
        {
            if (all[index].mineLimitedType == DataForMine.MineLimitType.Unlimited && all[index].lockType != DataForMine.LockType.notInAlpha) {
                return all[index];
            }
            index++;
        }
        return null;
    }

    public int getNextMineIndex() {
        int index = selectedMineData.mineIndex + 1;
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        while (index < all.Count)
        {
            if (all[index].mineLimitedType == DataForMine.MineLimitType.Unlimited && all[index].lockType != DataForMine.LockType.notInAlpha) {
                return index;
            }
            index++;
        }
        return -1;
    }

    public void switchToNextMine() {
        if (mineData.lastCompleteMine == null) {
            return;
        }
        mineData.lastCompleteMine = null;
        int index = selectedMineData.mineIndex + 1;
        List<DataForMine> all = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        while (index < all.Count)
        {
            if (all[index].mineLimitedType == DataForMine.MineLimitType.Unlimited && all[index].lockType != DataForMine.LockType.notInAlpha) {
                if (isMineUnlocked(all[index])) {
                    _selectedMine = all[index];
                    mineData.selectedMine = _selectedMine.name;
                }
                return;
            }
            index++;
        }
        return;
    }

    public float mineQuestProgress {
        get {
            float depth = DepthController.Instance.DepthInThisDig / selectedMineData.getMineDepth;
            if (depth > 1) {
                depth = 1;
            }
            return depth;
        }
    }

    public bool isNowComplete
    {
        get { return (DepthController.Instance.DepthInThisDig >= selectedMineData.getMineDepth); }
    }

    public bool canSaveDiggedItems {
        get {
            if (selectedMineData.mineLimitedType == DataForMine.MineLimitType.PerTime) {
                return true;
            }
            return isNowComplete;
        }
    }

    public bool isNearComplete
    {
        get { return (DepthController.Instance.DepthInThisDig >= selectedMineData.getMineDepth - 10); }
    }
   
#endregion

    public void digForIngredients(InventoryItemIngredient ingredient)
    {
        if (ingredient == null) {
            UnityEngine.Debug.LogError("null ingredient");
            return;
        }

        List<DataForMine> allMines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
        DataForMine unlockedMineForIngreident = null;
        DataForMine anyMineForIngreident = null;
        for (int i = 0; i < allMines.Count; i++) {
            if (allMines[i].containIngredient(ingredient)) {
                if (isMineUnlocked(allMines[i])) {
                    unlockedMineForIngreident = allMines[i];
                }
                if (anyMineForIngreident == null) {
                    anyMineForIngreident = allMines[i];
                }
            }
        }
        if (unlockedMineForIngreident == anyMineForIngreident && anyMineForIngreident == null) {
            UnityEngine.Debug.LogError(string.Format("ingredient {0} is not use in any mine", ingredient.name));
            return;
        }

        ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap, unlockedMineForIngreident == null ? anyMineForIngreident : unlockedMineForIngreident);
    }

    public void updateFriendsData() {
        if (updateInProgress || lastUpdate.AddMinutes(2) > DateTime.UtcNow) {
            return;
        }
        updateInProgress = true;
        OnlineFeatures.Instance.askForFriendsProgress((b, s) =>
        {
            lastUpdate = DateTime.UtcNow;
            updateInProgress = false;
            if (!b) {
                return;
            }
            object dict = Prime31.Json.decode(s);
            if (dict is Dictionary<string, object>) {
                Dictionary<string, object> dict2 = dict as Dictionary<string, object>;
                if (dict2.ContainsKey("data") && dict2["data"] is List<object>) {
                    if (friendsMineData == null) {
                        friendsMineData = new List<FriendsMineData>();
                    }
                    friendsMineData.Clear();
                    List<object> fmd = dict2["data"] as List<object>;
                    for (int i = 0; i < fmd.Count; i++ ) {
                        if (fmd[i] is Dictionary<string, object>) {
                            FriendsMineData d = OnlineFeatures.Instance.getFriendsDataForDict(fmd[i] as Dictionary<string, object>);
                            if (d != null) {
                                friendsMineData.Add(d);
                            }
                        }
                    }
                    if (friendsDataUpdated != null)
                    {
                        friendsDataUpdated();
                    }
                }
            }
        });
    }

    public Action friendsDataUpdated;

    bool updateInProgress;
    DateTime lastUpdate = DateTime.MinValue;

}
#endregion
