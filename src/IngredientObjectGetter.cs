/*
 * Picks ingredients for a mine from three weighted pools: a normal pool holding every allowed
 * ingredient, a stone pool holding those that come from stone, and an ice pool holding those with
 * an ice weight. preparByData fills the pools from the mine data and records depth-based weight
 * changes. It then calls setProbabilities, which builds a running total of weights for each pool.
 * The getRandom methods draw against those totals and use up each ingredient's limited count. As
 * digging goes deeper, onDistanceGeneratePassed applies the recorded changes in order of depth.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class IngredientObjectGetter : SingleObjectGetter
{
    /// <summary>
    /// One weighted entry in a pool. GenerateMappedLimit is the running total of weights up to and
    /// including this entry, so an entry owns the draws from the previous limit up to, but not
    /// including, its own.
    /// </summary>
    [Serializable]
    public class Node : GeneratedObjectGetter.BaseProbabilityNode
    {
        public InventoryItemIngredient ingredientToGenerate;
        /// <summary>
        /// Picks left before the entry is used up; int.MaxValue when the mine sets no maximum.
        /// </summary>
        public int Awailable;
        /// <summary>
        /// Set only for normal-pool entries, where it is the starting count passed to the rarity
        /// check.
        /// </summary>
        public int totalCountToGenerate;
        /// <summary>
        /// The normal weight after the last positive change in the mine data, used as this entry's
        /// share for the rarity check.
        /// </summary>
        public int probabilityPointsAfterAllChanges = 1;
    };

    /// <summary>
    /// All weight changes that take effect at one depth. Each tuple holds an index into a pool, the
    /// new weight, and which pool it is: 0 for normal, 1 for stone, 2 for ice.
    /// </summary>
    public class RegisteredChange : IComparable<RegisteredChange>
    {
        public int onMeters;
        public List<Tuple<int,int,int>> change; // Tuple<index,newVal,basic>
        public int CompareTo(RegisteredChange other)
        {
            return onMeters.CompareTo(other.onMeters);
        }
    };

    public SubstituedEnemy stonePrefab;

    /// <summary>
    /// Pools are reused between mines; only the first useNodes, useNodes2 and useNodes3 entries are
    /// live, and later entries keep stale data.
    /// </summary>
    List<Node> Nodes = new List<Node>(20);
    List<Node> Nodes2 = new List<Node>(20);
    List<Node> nodes3 = new List<Node>(3);
    int useNodes;
    int useNodes2;
    int useNodes3;

    /// <summary>
    /// Kept sorted by depth; actualChange is the next entry to apply.
    /// </summary>
    public List<RegisteredChange> registeredChanges = new List<RegisteredChange>();
    int actualChange = 0;
    /// <summary>
    /// Sum of every normal entry's final weight, the denominator of the rarity share.
    /// </summary>
    int totalProbabilityAfterAllChange=0;
    
    /// <summary>
    /// Current totals of live weight per pool, equal to the last entry's limit; a draw takes a
    /// value in the range from 0 up to, but not including, the total.
    /// </summary>
    int sumProbability = 0;
    int sumProbability2 = 0;
    int sumProbability3 = 0;

    /// <summary>
    /// Groups changes by depth, so several ingredients changing at the same depth share one
    /// RegisteredChange.
    /// </summary>
    void addChange(int index, int meters ,int newVal,int basic)
    {
        RegisteredChange rc = registeredChanges.Find(o => o.onMeters == meters);
        if (rc == null)
        {
            rc = new RegisteredChange();
            registeredChanges.Add(rc);
            rc.onMeters = meters;
            rc.change = new List<Tuple<int, int,int>>();

        }
        rc.change.Add(new Tuple<int, int,int>(index, newVal,basic));
    }
    /// <summary>
    /// onDistanceGeneratePassed depends on both orders: depths ascending, and within a depth,
    /// indices ascending, so it can walk the pool indices in one pass.
    /// </summary>
    void sortRegisteredChanges()
    {
        registeredChanges.Sort();
        for (int i = 0; i < registeredChanges.Count; i++)
        {
            registeredChanges[i].change.Sort((x, y) => x.Value1.CompareTo(y.Value1));
        }
    }

    /// <summary>
    /// One shared instance that is overwritten and returned on every getRandomIngredient call;
    /// callers must read it before drawing again.
    /// </summary>
    private Tuple<InventoryItemIngredient, bool> ingredientTmpHelper = new Tuple<InventoryItemIngredient, bool>(null, false);

    /// <summary>
    /// Resets all pool counts and changes, then adds each known allowed ingredient to the pools in
    /// mine order. Names that are not found are logged and skipped. The index at which an
    /// ingredient lands is the index its changes refer to.
    /// </summary>
    public override void preparByData(DataForMine mine, bool heroic)
    {
        registeredChanges.Clear();
        actualChange = 0;
        EnemyWithContent.ingredient = this;
        useNodes = 0;
        useNodes2 = 0;
        useNodes3 = 0;
        totalProbabilityAfterAllChange = 0;
        for (int i = 0; i < mine.allowedIngredient.Count; i++)
        {
            InventoryItemIngredient ing = ResourcesManager.Instance.getIngredientByName(mine.allowedIngredient[i].name);
            if (ing != null)
            {
                // A maxToGenerate of zero or less means unlimited.
                int tmp = mine.allowedIngredient[i].maxToGenerate>0? mine.allowedIngredient[i].maxToGenerate : int.MaxValue;
                bool dejPridat = !mine.allowedIngredient[i].onlyHeroic || heroic;
                // A heroic-only ingredient outside heroic mode is still offered once, with a count
                // of one, when nothing has been dug in this mine yet.
                if(!dejPridat && InGameSerializedSingleton<MineManager>.Instance.totaliDiggedInMine(mine.name)==0)
                {
                    tmp = 1;
                    dejPridat = true;
                }
                if (dejPridat)
                {
                    //Stone Production
                    if (ing.fromStone)
                    {
                        if (Nodes2.Count <= useNodes2)
                        {
                            Node n = new Node();
                            Nodes2.Add(n);
                        }
                        Nodes2[useNodes2].ingredientToGenerate = ing;
                        // A negative stone weight means the stone pool falls back to the normal
                        // weight.
                        if(mine.allowedIngredient[i].probabilityInStone >= 0)
                        {
                            Nodes2[useNodes2].GenerationProbabiltyPoints = mine.allowedIngredient[i].probabilityInStone;
                        }
                        else
                        {
                            Nodes2[useNodes2].GenerationProbabiltyPoints = mine.allowedIngredient[i].probabilityPoint;
                        }
                        Nodes2[useNodes2].Awailable = tmp;
                    }
                    //Normal Production
                    if(Nodes.Count <= useNodes)
                    {
                        Node n = new Node();
                        Nodes.Add(n);
                    }
                    Nodes[useNodes].ingredientToGenerate = ing;
                    Nodes[useNodes].GenerationProbabiltyPoints = mine.allowedIngredient[i].probabilityPoint;

                    Nodes[useNodes].Awailable = tmp;
                    Nodes[useNodes].totalCountToGenerate = Nodes[useNodes].Awailable;
                    int thisProbabilityAfterAllChanges =mine.allowedIngredient[i].probabilityPoint;
                    // An ice weight of zero or more places the ingredient in the ice pool; a
                    // negative one leaves it out.
                    bool tmpInThisMode = mine.allowedIngredient[i].probabilityInIce>=0;
                    //IceProduction
                    if(tmpInThisMode) {
                        if (nodes3.Count <= useNodes3){
                            Node n = new Node();
                            nodes3.Add(n);
                        }
                        nodes3[useNodes3].ingredientToGenerate = ing;
                        nodes3[useNodes3].GenerationProbabiltyPoints = mine.allowedIngredient[i].probabilityInIce;
                        nodes3[useNodes3].Awailable = tmp;
                    }
                    
                    if (mine.allowedIngredient[i].changeArray != null)
                    {
                        for (int j = 0; j < mine.allowedIngredient[i].changeArray.Length; j++){
                            // A normal change is recorded only for a positive new weight, and it
                            // brings the stone change with it. The ice change is checked
                            // separately, so ice can change on its own.
                            if (mine.allowedIngredient[i].changeArray[j].newProbability > 0)
                            {
                                addChange(useNodes, mine.allowedIngredient[i].changeArray[j].distance, mine.allowedIngredient[i].changeArray[j].newProbability,0);
                                // The last positive value in array order wins, not the one at the
                                // greatest depth.
                                thisProbabilityAfterAllChanges = mine.allowedIngredient[i].changeArray[j].newProbability;
                                if (ing.fromStone)
                                {
                                    if (mine.allowedIngredient[i].changeArray[j].newInstoneprobability < 0)
                                    {
                                        addChange(useNodes2, mine.allowedIngredient[i].changeArray[j].distance, mine.allowedIngredient[i].changeArray[j].newProbability,1);
                                    }
                                    else
                                    {
                                        addChange(useNodes2, mine.allowedIngredient[i].changeArray[j].distance, mine.allowedIngredient[i].changeArray[j].newInstoneprobability,1);
                                    }
                                }
                            }
                            if (tmpInThisMode && mine.allowedIngredient[i].changeArray[j].newInIceprobability!=-1)
                            {
                                addChange(useNodes3, mine.allowedIngredient[i].changeArray[j].distance, mine.allowedIngredient[i].changeArray[j].newInIceprobability,2);
                            }
                        }
                    }
                    // The counters are bumped only after the changes are registered, so the
                    // changes use this ingredient's own indices.
                    totalProbabilityAfterAllChange += thisProbabilityAfterAllChanges;
                    Nodes[useNodes].probabilityPointsAfterAllChanges= thisProbabilityAfterAllChanges;
                    if (ing.fromStone)
                    {
                        useNodes2++;
                    }
                    if (tmpInThisMode)
                    {
                        useNodes3++;
                    }
                    useNodes++;
                }
            }
            else
            {
                Debug.LogError(string.Format("Mine {0} contain wrong ingredient!!! {1}", mine.name, mine.allowedIngredient[i].name));
            }
        }
        stonePrefab.probability = mine.drilledIngredientProbability;
        stonePrefab.probabilityLimit = mine.drilledIngredientLimit;
        // Limits must be built before any draw. Sorting the changes afterwards does not touch the
        // limits.
        setProbabilities();
		sortRegisteredChanges();
    }

    /// <summary>
    /// Rebuilds the running limits, with used-up entries weighing zero. For example, weights 5, 3
    /// and 2 give limits 5, 8 and 10 and a total of 10.
    /// </summary>
    public override void setProbabilities()
    {
        sumProbability = 0;
        int tmp=0;
        for (int i = 0; i < useNodes; i++)
        {
            tmp += (Nodes[i].Awailable>0)?Nodes[i].GenerationProbabiltyPoints:0;
            Nodes[i].GenerateMappedLimit = tmp;
        }
        sumProbability = tmp;

        sumProbability2 = 0;
        tmp = 0;
        for (int i = 0; i < useNodes2; i++)
        {
            tmp += (Nodes2[i].Awailable>0)?Nodes2[i].GenerationProbabiltyPoints:0;
            Nodes2[i].GenerateMappedLimit = tmp;
        }
        sumProbability2 = tmp;

        sumProbability3 = 0;
        tmp = 0;
        for (int i = 0; i < useNodes3; i++)
        {
            tmp += (nodes3[i].Awailable > 0) ? nodes3[i].GenerationProbabiltyPoints:0;
            nodes3[i].GenerateMappedLimit = tmp;
        }
        sumProbability3 = tmp;
    }

    /// <summary>
    /// The back-references are set only on the first call for this getter. After that,
    /// base.Initialise runs on every call.
    /// </summary>
    public override void Initialise(GeneratorHelper help)
    {
        // one per each mine
        if (!WasInitialised)
        {
            if (prefabToGenerate is IngredientObject)
                (prefabToGenerate as IngredientObject).objectGetter = this;

            stonePrefab.contentGetter = this;
        }

        base.Initialise(help);
    }

    /// <summary>
    /// Unlike the stone and ice checks, an empty normal pool is logged as an error. Otherwise the
    /// result is whether any live weight remains.
    /// </summary>
    public bool canGenerate()
    {
        if (Nodes == null || Nodes.Count < 1 || useNodes < 1)
        {
            Debug.LogError("NO ingredient in this mine");
            return false;
        }
        return sumProbability>0;
    }


    public bool canGenerate2()
    {
        if (Nodes2 == null || Nodes2.Count < 1 || useNodes2 < 1)
        {
            return false;
        }
        return sumProbability2 > 0;
    }

    public bool canGenerateIce()
    {
        if (nodes3 == null || nodes3.Count < 1 || useNodes3 < 1)
        {
            return false;
        }
        return sumProbability3>0;
    }

    /// <summary>
    /// Draws a value below the total and returns the first entry whose limit exceeds it. With
    /// limits 5, 8 and 10, a draw of 6 picks the second entry. The bool is the rarity result for
    /// that ingredient's count and final weight share.
    /// </summary>
    public Tuple<InventoryItemIngredient,bool> getRandomIngredient()
    {
        // With a total of zero, the draw is 0 and no limit exceeds it, so the code falls through
        // to the error and returns a null ingredient.
        int tmpFloat = UnityEngine.Random.Range(0, sumProbability);
        for (int i = 0; i < useNodes; i++)
        {
            if (tmpFloat < Nodes[i].GenerateMappedLimit)
            {
                //Vysledek je v nodu, pokud neni dostatek, dame na nod wheigth=-1 (ne -1, 0)
                if ((--Nodes[i].Awailable) <= 0)
                {
                    int diference = Nodes[i].GenerationProbabiltyPoints;
                    Nodes[i].GenerationProbabiltyPoints = 0;
                    //Prepneme v predeslych vsechny jejich meze
                    for (int j = i; j < useNodes; j++)
                    {
                        Nodes[j].GenerateMappedLimit -= diference;
                    }
                    //Prepeme i sumawheigthsy
                    sumProbability -= diference;                  
                }
                ingredientTmpHelper.Value1 = Nodes[i].ingredientToGenerate;
                ingredientTmpHelper.Value2= ItemInMineContent.isRare(Nodes[i].totalCountToGenerate, (float)Nodes[i].probabilityPointsAfterAllChanges / (float)totalProbabilityAfterAllChange);
                return ingredientTmpHelper;
            }
        }
        Debug.LogError("NO INGREDIENT TO GENERATE!!! - " + Nodes.Count.ToString());
        ingredientTmpHelper.Value1 = null;
        return ingredientTmpHelper;
    }

    /// <summary>
    /// Same weighted draw and count use as getRandomIngredient, over the stone pool, with no rarity
    /// flag; returns null when nothing is left.
    /// </summary>
    public InventoryItemIngredient getRandomIngredient2()
    {
        int tmpFloat = UnityEngine.Random.Range(0, sumProbability2);
        for (int i = 0; i < useNodes2; i++)
        {
            if (tmpFloat < Nodes2[i].GenerateMappedLimit)
            {
                //Vysledek je v nodu, pokud neni dostatek, dame na nod wheigth=-1 (ne -1, 0)
                if ((--Nodes2[i].Awailable) <= 0)
                {
                    int diference = Nodes2[i].GenerationProbabiltyPoints;
                    Nodes2[i].GenerationProbabiltyPoints = 0;
                    //Prepneme v predeslych vsechny jejich meze
                    for (int j = i; j < useNodes2; j++)
                    {
                        Nodes2[j].GenerateMappedLimit -= diference;
                    }
                    //Prepeme i sumawheigthsy
                    sumProbability2 -= diference;
                }
                return Nodes2[i].ingredientToGenerate;
            }
        }
        Debug.LogError("NO STONE INGREDIENT TO GENERATE!!! - " + useNodes2.ToString());
        return null;
    }

    /// <summary>
    /// Same weighted draw over the ice pool; returns null when nothing is left.
    /// </summary>
    public InventoryItemIngredient getRandomIngredientIce()
    {
        int tmpFloat = UnityEngine.Random.Range(0, sumProbability3);
        for (int i = 0; i < useNodes3; i++)
        {
            if (tmpFloat < nodes3[i].GenerateMappedLimit)
            {
                //Vysledek je v nodu, pokud neni dostatek, dame na nod wheigth=-1 (ne -1, 0)
                if ((--nodes3[i].Awailable) <= 0)
                {
                    int diference = nodes3[i].GenerationProbabiltyPoints;
                    nodes3[i].GenerationProbabiltyPoints = 0;
                    //Prepneme v predeslych vsechny jejich meze
                    for (int j = i; j < useNodes3; j++)
                    {
                        nodes3[j].GenerateMappedLimit -= diference;
                    }
                    //Prepeme i sumawheigthsy
                    sumProbability3 -= diference;
                }
                return nodes3[i].ingredientToGenerate;
            }
        }
        Debug.LogError("NO ICE INGREDIENT TO GENERATE!!! - " + useNodes3.ToString());
        return null;
    }

    /// <summary>
    /// Applies at most one depth change per call, the next in sorted order, once the distance
    /// reaches it. If several depths are passed at once, the rest wait for later calls.
    /// </summary>
    public void onDistanceGeneratePassed(float distance)
    {
        if(registeredChanges.Count > actualChange && registeredChanges[actualChange].onMeters <= distance)
        {
            int diference = 0;
            int diference2 = 0;
            int diference3 = 0;
            // Each pool keeps a running difference that is added to every limit from the first
            // changed index onward, since changing one weight shifts its own limit and all later
            // ones.
            List<Tuple<int, int, int>> chList = registeredChanges[actualChange].change;
            if (chList.Count > 0)
            {
                int ii = 0;
                //sortnuta data na <index,newVal>
                for (int i= chList[0].Value1; i < Nodes.Count || i < Nodes2.Count || i < nodes3.Count; i++)
                {
                    int vynechej = 0;
                    if (chList[ii].Value1 == i)
                    {
                        switch(chList[ii].Value3){
                            case 0:
                                // Used-up entries keep weight zero; a change does not bring them
                                // back.
                                if (Nodes[i].Awailable > 0)
                                {
                                    diference += chList[ii].Value2 - Nodes[i].GenerationProbabiltyPoints;
                                    Nodes[i].GenerationProbabiltyPoints = chList[ii].Value2;
                                }
                                break;
                            case 1:
                                if (Nodes2[i].Awailable > 0)
                                {
                                    diference2 += chList[ii].Value2 - Nodes2[i].GenerationProbabiltyPoints;
                                    Nodes2[i].GenerationProbabiltyPoints = chList[ii].Value2;
                                }
                                break;
                            case 2:
                                if (nodes3[i].Awailable > 0)
                                {
                                    diference3 += chList[ii].Value2 - nodes3[i].GenerationProbabiltyPoints;
                                    nodes3[i].GenerationProbabiltyPoints = chList[ii].Value2;
                                }
                                break;
                        }
                        // When the next change has the same index, for another pool, the negative
                        // step keeps i on the same index for one more pass.
                        if (chList.Count > ii + 1)
                        {
                            ii++;
                            if (chList[ii].Value1 == i)
                            {
                                vynechej = -1;
                            }
                        }
                    }
                    if (vynechej == 0 && i < Nodes.Count)
                    {
                        Nodes[i].GenerateMappedLimit += diference;
                    }
                    if (vynechej == 0 && i < Nodes2.Count)
                    {
                        Nodes2[i].GenerateMappedLimit += diference2;
                    }
                    if(vynechej == 0 && i< nodes3.Count)
                    {
                        nodes3[i].GenerateMappedLimit += diference3;
                    }
                    i += vynechej;
                }
            }
            // The totals move by the same differences as the last limits, so draws still cover
            // exactly the live weight.
            sumProbability += diference;
            sumProbability2 += diference2;
            sumProbability3 += diference3;
            actualChange++;
        }
    }
}
