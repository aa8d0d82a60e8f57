/*
 * Paints a miner figure's equipment sprites and head, either for the local player or for an
 * equipment list and character passed in. Awake captures the head and helm base positions through
 * init and subscribes to miner-choice changes. setEquipmentList and choice changes repaint only
 * while the GUI is shown, and ShowStarted always repaints. repaint resolves a sprite name for each
 * equipment category, loading it or leaving that slot hidden. It then chooses the head sprite,
 * head and helm offsets, and hand sprites by character type. Show and Hide are skipped entirely
 * when allowShow is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinerEquipmentSetter : Gui
{
    public UISprite helm;
    public UISprite body;
    public UISprite lantern;
    public UISprite pickAxe;
    public UISprite ring;
    public UISprite magic;
    public UISprite head;
	public UISprite lanternHand;
	public UISprite pickAxeHand;

    /// <summary>
    /// Working copy of the head position. repaint rebuilds it from the base X and Y for each
    /// character and writes it to headTransform at the end.
    /// </summary>
    protected Vector3 headPos;
    public Transform headTransform;
    private float baseHeadY;
    private float baseHeadX;
    protected Vector3 baseHelmPos;
    
    public GameObject clickObject;

    /// <summary>
    /// Static, so shared by every instance. It is added for the woman and subtracted for the alien,
    /// so with -13 the helm moves 13 units down for the woman and 13 up for the alien.
    /// </summary>
    public static float girlHelmOffsetY = -13;
    public bool showLocalPlayer = true;
    public bool allowShow = true;
    
    protected List<EquipmentItemData> equipmentList;
    protected Settings.CharakterType charakter;
    
    
    private bool inited = false;
    

    /// <summary>
    /// Once a list is set, repaint takes the character from man instead of Settings. Sprite lookup
    /// uses the list only when showLocalPlayer is false.
    /// </summary>
    public void setEquipmentList(List<EquipmentItemData> eq, Settings.CharakterType man)
    {
        charakter = man;
        equipmentList = eq;

        if (IsShowed)
        {
            repaint();
        }
    }

    /// <summary>
    /// Guarded by inited, so base positions are captured once. repaint also calls it, so the bases
    /// exist whichever runs first.
    /// </summary>
    private void init()
    {

        if (!inited)
        {
            headPos = headTransform.localPosition;
            baseHeadY = headPos.y;
            baseHeadX = headPos.x;
            inited = true;
            baseHelmPos = helm.cachedTransform.localPosition;
        }


    }

    protected override void Awake()
    {
        init();
        base.Awake();

        Settings.Instance.mineChooseChange += minerChoosChanged;
        if (clickObject != null)
        {
            UIEventListener.Get(clickObject).onClick += delegate(GameObject go) {
                EquipmentSwitchingContainer.Instance.MainEquipmentScreen.updateMouth(MinerMouthInGame.MouthState.good, -2);
            };
        }
    }

    private void minerChoosChanged()
    {

        if (IsShowed)
        {
            repaint();
        }
    }

	/// <summary>
	/// Lookup order: the local inventory when showLocalPlayer is set; otherwise the first list
	/// entry of that category; otherwise the category's base sprite. For clothes, the base sprite
	/// gets a -girl or -alien suffix from charakter.
	/// </summary>
	private string getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES category)
	{
		if (showLocalPlayer) {
			return EquipmentInventory.Instance.getSpriteNameForCategory (category);
		}

		if (equipmentList != null) {
			for (int i = 0; i < equipmentList.Count; i++) {
				if (equipmentList [i].Category == category) {
					return equipmentList [i].SpriteName;
				}
			}
		}

		string sprite = EquipmentInventory.Instance.baseSpriteNames [(int)category];

		if (category == EquipmentInventory.CATEGORIES.CLOTHES) {
			if (charakter == Settings.CharakterType.Woman) {
				sprite += "-girl";
			}
			if (charakter == Settings.CharakterType.Alien) {
				sprite += "-alien";
			}
		}

		return sprite;
	}

    public virtual void repaint()
    {		init(); 
		// Each slot is switched off before loading and switched back on only for a non-empty name.
		// Any category with no sprite therefore stays hidden.
		string spriteName = string.Empty;

		if (body != null) {
			body.gameObject.SetActive(false);
			
			spriteName = getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES.CLOTHES);
			
			if (spriteName != string.Empty)
			{
				NGUIManager.Instance.LoadUISpriteProportionally(body, spriteName, 1f);
			}
			
			body.gameObject.SetActive(spriteName != string.Empty);
		}
		
		if (helm != null)
		{
			helm.gameObject.SetActive(false);
			
			spriteName = getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES.HELMET);
			
			if (spriteName != string.Empty)
			{
				NGUIManager.Instance.LoadUISpriteProportionally(helm, spriteName, 1f);
			}
			
			helm.gameObject.SetActive(spriteName != string.Empty);
		}

		if (lantern != null){
			lantern.gameObject.SetActive(false);
			
			spriteName = getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES.LANTERN);
			
			if (spriteName != string.Empty)
			{
				NGUIManager.Instance.LoadUISpriteProportionally(lantern, spriteName, 1f);
			}
			
			lantern.gameObject.SetActive(spriteName != string.Empty);
		}
		
		if (pickAxe != null)
		{
			pickAxe.gameObject.SetActive(false);
			
			spriteName = getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES.PICKAXE);
			
			if (spriteName != string.Empty)
			{
				NGUIManager.Instance.LoadUISpriteProportionally(pickAxe, spriteName, 0.9f);
			}
			
			pickAxe.gameObject.SetActive(spriteName != string.Empty);
		}
		
        
		
		if (ring != null)
		{
			ring.gameObject.SetActive(false);
			
			spriteName = getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES.RING);
			
			if (spriteName != string.Empty)
			{
				NGUIManager.Instance.LoadUISpriteProportionally(ring, spriteName, 1f);
			}
			
			ring.gameObject.SetActive(spriteName != string.Empty);
		}
		
		if (magic != null)
		{
			magic.gameObject.SetActive(false);
			
			spriteName = getEquipmentSpriteNameForCategory(EquipmentInventory.CATEGORIES.MAGIC);
			
			if (spriteName != string.Empty)
			{
				NGUIManager.Instance.LoadUISpriteProportionally(magic, spriteName, 0.333333f);
			}
			
			magic.gameObject.SetActive(spriteName != string.Empty);
		}

        // With a list set, the passed-in character wins over the player's current choice in
        // Settings.
        var actualMinerChoosen = Settings.Instance.minerChoosen;
        if (equipmentList != null)
        {
            actualMinerChoosen = charakter;
        }


		string baseHandSpriteName = MinerAnimator.baseHandSpriteNameHuman;
		string pickaxeHandSpriteName = MinerAnimator.pickaxeHandSpriteNameHuman;

		// Each case reloads the head and sets offsets from the cached bases, so repeated repaints
		// don't add up. For example, the woman's head sits 7 lower and 7.5 to the right. Any other
		// type keeps the previous head, offsets and human hands.
		switch (actualMinerChoosen)
		{
		case Settings.CharakterType.Man:
            head.enabled = false;
			NGUIManager.Instance.LoadUISpriteProportionally(head, "miner-head", 1f);
            head.enabled = true;
			headPos.y = baseHeadY;
            headPos.x = baseHeadX;
            helm.cachedTransform.localPosition = baseHelmPos;
			break;
		case Settings.CharakterType.Woman:
            head.enabled = false;
			NGUIManager.Instance.LoadUISpriteProportionally(head, "miner-head-girl", 1f);
            head.enabled = true;
			headPos.y = baseHeadY - 7;
            headPos.x = baseHeadX + 7.5f;
            Vector3 helmGirlPos = baseHelmPos;
            helmGirlPos.y += girlHelmOffsetY;
            helm.cachedTransform.localPosition = helmGirlPos;
			break;
		case Settings.CharakterType.Alien:
            head.enabled = false;
			NGUIManager.Instance.LoadUISpriteProportionally(head, "alien-head", 1f);
            head.enabled = true;
			headPos.y = baseHeadY;
            headPos.x = baseHeadX + 2;
            Vector3 helmAlienPos = baseHelmPos;
            helmAlienPos.y -= girlHelmOffsetY;
            helm.cachedTransform.localPosition = helmAlienPos;
			baseHandSpriteName = MinerAnimator.baseHandSpriteNameAlien;
			pickaxeHandSpriteName = MinerAnimator.pickaxeHandSpriteNameAlien;
			break;
        }


		if (lanternHand != null) {
			NGUIManager.Instance.LoadUISpriteProportionally(lanternHand, baseHandSpriteName, 1f);
		}
		
		if (pickAxeHand != null)
		{
			NGUIManager.Instance.LoadUISpriteProportionally(pickAxeHand, pickaxeHandSpriteName, 1f);		
		}

		// Applied last so the offsets chosen in the switch take effect.
		headTransform.localPosition = headPos;
    }

    public override void ShowStarted() {
        base.ShowStarted();

        repaint();
    }

    /// <summary>
    /// When allowShow is false, Show and Hide both do nothing, so the figure keeps its current
    /// visibility.
    /// </summary>
    public override void Show() {

        if (allowShow)
        {
            base.Show();
        }
    }

    public override void Hide() {

        if (allowShow)
        {
            base.Hide();
        }
    }
}
