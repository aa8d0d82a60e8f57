/*
 * Screen-level HUD hub that other code reaches through the static Instance to open the coin or
 * crystal shop, toggle the top bar, fly a gained-item sprite to a HUD slot and play pooled
 * explosion effects. Awake registers the instance, pre-warms the three explosion pools and the
 * equipment screen, and wires the settings and currency buttons. Sprites and particles come from
 * prefab pools through PoolInstantiate rather than being created fresh. The inspector-assigned
 * fields at the bottom must be set, since most methods use them without null checks.
 */
using System;
using UnityEngine;

public class ScreenGuiContainer : SwitchingGuiContainer
{
    /// <summary>
    /// Lazily resolved singleton: a scene search runs only while the cached reference is null, for
    /// example before Awake or after OnDestroy, and an error is logged if none is found, in which
    /// case null is returned.
    /// </summary>
    public static ScreenGuiContainer Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(ScreenGuiContainer)) as ScreenGuiContainer;
            }
            if (_Instance == null)
            {
                Debug.LogError("WTF????");
            }
            return _Instance;
        }
    }

    private void OnDestroy()
    {
        // Clears the static cache so a later Instance call searches the scene again instead of
        // returning a destroyed object.
        _Instance = null;
    }

    protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake so the instance is registered before the pool warm-up and button
        // wiring below.
        _Instance = this;
        // Takes one object from each explosion pool and marks it free at once, so each pool holds
        // an instance before playExplosionOnPos first needs it.
        blueExplosionParticles.PoolInstantiate().MarkAsPoolFree();
        explosionParticles.PoolInstantiate().MarkAsPoolFree();
        yellowExplosionParticles.PoolInstantiate().MarkAsPoolFree();
        (MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Inventory.StaticSubGuis[0] as EquipmentSwitchingContainer).MainEquipmentScreen.pregenerate();
        UIEventListener.Get(mainButton).onClick += (o) => { settings.Show(); };
        // The coin and crystal buttons report an analytics event, then open the shop with a null
        // argument, so no completion callback is passed on.
        UIEventListener.Get(addCoins).onClick += (o) => { EgameStart.uploadEvent("Click_GoldPlus"); getCoins(null); };
        UIEventListener.Get(addCrystals).onClick += (o) => { EgameStart.uploadEvent("Click_DiamondPlus"); getCrystals(null); };
    }

    public void setTopholder(TopHolderState state)
    {
        // The top holder is hidden only for notVisible; the main button shows for visibleWithMain,
        // visibleWithoutMain and onlyTop, and hides for visible and notVisible.
        topHolder.SetActive(state != TopHolderState.notVisible);
        mainButton.SetActive(state != TopHolderState.notVisible && state != TopHolderState.visible);
    }

    public GainedItemSpriteMover setSpriteAndMove(string spriteName, MoverSpriteTarget target, Vector3 startPos, float spriteScale, bool scale = true, float inTime = 0.5f, float delay = 0f)
    {
        // The enum value is used as an index into targets, so the array order must match the enum:
        // Energy is 3 and needs at least four entries, otherwise an error is logged and null
        // returned.
        int index = (int)target;
        if (index >= targets.Length)
        {
            Debug.LogError(string.Format("Unset tagret place!!! {1} - {0}", target, index));
            return null;
        }
        return setSpriteAndMove(spriteName, targets[index].position, startPos, spriteScale, scale, inTime, delay);
    }

    public GainedItemSpriteMover setSpriteAndMove(string spriteName, Vector3 target, Vector3 startPos, float spriteScale, bool scale = true, float inTime = 0.5f, float delay = 0f)
    {
        // Each call takes a fresh mover from the pool; scale picks between the scaling and
        // non-scaling move, and both receive the same timing and delay.
        GainedItemSpriteMover gainedItemSpriteMover = spriteMoverPrefab.PoolInstantiate() as GainedItemSpriteMover;
        if (scale)
        {
            gainedItemSpriteMover.setAndMove(spriteName, startPos, target, inTime, spriteScale, delay);
        }
        else
        {
            gainedItemSpriteMover.setAndMoveWithoutScale(spriteName, startPos, target, inTime, spriteScale, delay);
        }
        return gainedItemSpriteMover;
    }

    public void getCoins(object o)
    {
        // The argument is used as a completion callback only when it is an Action of object; any
        // other value, including null, opens the shop with no callback.
        System.Action<object> action = null;
        if (o is System.Action<object>)
        {
            action = (System.Action<object>)o;
        }
        inappShop.showShop(ShopControler.ShopType.Coin, action);
    }

    public void getCrystals(object o)
    {
        System.Action<object> action = null;
        if (o is System.Action<object>)
        {
            action = (System.Action<object>)o;
        }
        inappShop.showShop(ShopControler.ShopType.Crystal, action);
    }

    public void playExplosionOnPos(Vector3 position, Transform parent, float wait = 0f, int type = 0)
    {
        if (parent == null)
        {
            // A null parent falls back to frontPanel, so the effect always gets a parent.
            parent = frontPanel;
        }
        PoolableParticleBase s;
        // Type 1 selects blue, type 2 yellow, and any other value, including the default 0, the
        // standard explosion.
        switch (type)
        {
            case 1:
                s = blueExplosionParticles.PoolInstantiate() as PoolableParticleBase;
                break;
            case 2:
                s = yellowExplosionParticles.PoolInstantiate() as PoolableParticleBase;
                break;
            default:
                s = explosionParticles.PoolInstantiate() as PoolableParticleBase;
                break;
        }
        Transform transform = s.transform;
        transform.parent = parent;
        // Scale is reset to one after reparenting, and the world position is set last so it holds
        // under the new parent; wait becomes the particle's start time.
        transform.localScale = Vector3.one;
        transform.position = position;
        s.startTime = wait;
        s.Show();
    }

    public enum TopHolderState
    {
        visible,
        visibleWithMain,
        notVisible,
        visibleWithoutMain,
        onlyTop,
    }

    public enum MoverSpriteTarget
    {
        Shop,
        Coin,
        Crystals,
        Energy,
        craft1,
        craft2,
        craft3
    }

    private static ScreenGuiContainer _Instance;
    public GameObject addCoins;
    public GameObject addCrystals;
    public HUD HudInstance;
    public EndScreen MainScreenInstance;
    public StatsScreen StatsScreenInstance;
    public GuiScreen_TreasureChestDecision GuiScreen_TreasureChestDecisionInstance;
    public GuiScreen_TreasureChestItemFound GuiScreen_TreasureChestItemFoundInstance;
    public BoosterSelectScreen BoosterScreen;
    public DestroyedItemScreen DestroyedItemScreen;
    public Transform frontPanel;
    public GainedItemSpriteMover spriteMoverPrefab;
    public PoolableParticleBase explosionParticles;
    public PoolableParticleBase blueExplosionParticles;
    public PoolableParticleBase yellowExplosionParticles;
    public GameObject topHolder;
    public GameObject mainButton;
    public ShopControler inappShop;
    public SettingsScreen settings;
    public Transform[] targets;
}
