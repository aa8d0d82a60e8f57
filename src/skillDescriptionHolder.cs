/*
 * A dialog describing either the magic or the health skill, with a title, a level line, a
 * description and an icon. DisplayWithSkill toggles it. Asking for the shown skill while open
 * hides it. Asking for another skill while open stores that skill on the inner container and runs
 * the hide action there. A hidden dialog is filled and shown. The dialog registers with the dialog
 * manager when showing finishes and unregisters when hiding starts.
 */
using UnityEngine;

public class SkillDescriptionHolder : GuiRoot, IDialog
{
   

    public enum skillEnum
    {
        MAGIC,
        HEALTH
    }

    public UILabel TitleName;
    public UILabel TitleLevel;
    public UILabel description;
    public UISprite TitleSprite;

    public GameObject[] hideButton;

    public ChangeScripForSkillContainer changeContainer;

    /// <summary>
    /// Indexed by the skillEnum value (MAGIC 0, HEALTH 1), as are the skill descriptions.
    /// </summary>
    public string[] spriteNames = { "menu-skill-magic-ico", "menu-skill-crafting-ico" };
    private skillEnum showedForSkill = skillEnum.HEALTH;

    public System.Action<skillEnum> onDisplayChanged;

    private void closeClick(GameObject go)
    {
        Hide();
    }

    protected override void Awake()
    {
        // Every hide button closes the dialog.
        for (int i = 0; i < this.hideButton.Length; i++)
        {
            UIEventListener.Get(this.hideButton[i]).onClick += this.closeClick;
        }

        this.cheatButton.SetActive(false);
    }

    public override void ShowFinished()
    {
        base.ShowFinished();
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterOpen(this);
    }

    public override void HideStarted()
    {
        FunSingleton<GuiManager>.Instance.dialogManager.RegisterHide(this);
        base.HideStarted();
    }

    public void DoClose()
    {
        closeClick(null);
    }

    public void DisplayWithSkill(skillEnum skill)
    {
        if(changeContainer.skillToDisplay==skill && IsShowed)
        {
            Hide();
            return;
        }

        if(onDisplayChanged!=null)
            onDisplayChanged(skill);

        changeContainer.skillToDisplay = skill;
        if (IsShowed)
        {
            // The new skill is already on the container before its hide action runs.
            changeContainer.hideAction = this.HideActionPrefab;
            this.HideActionPrefab.GetInstance(this.changeContainer.gameObject, this.changeContainer).Run();
            return;
        }

        setInnerItems(skill);
    }

    public GameObject cheatButton;

    private void updateInner(skillEnum skill)
    {

        // Called before the dig, attribute and equipment values are read.
        AttributeManager.Instance.setMinerAttributesForStartGame();
        int digValue = 0;
        int attributeValue = 0;
        int equipmentValue = 0;
        switch (skill)
        {
            case (skillEnum.MAGIC):
                {
                    digValue = AttributeManager.Instance.digMagic;
                    equipmentValue = EquipmentInventory.Instance.getActualStatsModifiers().magic;
                    attributeValue = AttributeManager.Instance.Magic;
                    break;

                }
            case (skillEnum.HEALTH):
                {
                    digValue = AttributeManager.Instance.digHealth;
                    equipmentValue = EquipmentInventory.Instance.getActualStatsModifiers().health;
                    attributeValue = AttributeManager.Instance.Health;
                    break;
                }
        }
        description.text = AttributeManager.Instance.skillDescriptions[(int)skill];
        TitleName.text = skill.ToString();
        // The equipment value uses three format sections. A positive value shows as "+ " and a
        // green number, a negative value as "- " and a red number without its own minus sign, and
        // zero as "+ 0". With dig 5, attribute 3 and equipment -2, the result is "<LEVEL> 5 (3 -
        // [FF0000]2[-])".
        TitleLevel.text = string.Format ("{3} {0} ({1} {2:'+ [00FF00]'0'[-]';'- [FF0000]'0'[-]';'+ '0})", digValue, attributeValue, equipmentValue, Language.Get("LEVEL"));
        
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(TitleSprite, this.spriteNames[(int)skill], 1.0f);

        //title position change
        float titleWidth = this.TitleName.relativeSize.x * this.TitleName.cachedTransform.localScale.x;
        float spriteWidth = this.TitleSprite.cachedTransform.localScale.x;
        Vector3 pos = this.TitleSprite.cachedTransform.localPosition;
        // The icon is centered 20 units right of the title and the level line starts 40 units past
        // it. A title at x 0 with width 100 and an icon 40 wide puts the icon at 140 and the level
        // line at 180.
        pos.x = this.TitleName.cachedTransform.localPosition.x + titleWidth + spriteWidth / 2 + 20;
        this.TitleSprite.cachedTransform.localPosition = pos;
        pos = this.TitleLevel.cachedTransform.localPosition;
        pos.x = this.TitleName.cachedTransform.localPosition.x + titleWidth + spriteWidth + 40;
        this.TitleLevel.cachedTransform.localPosition = pos;
    }
    

    public void setInnerItems(skillEnum skill)
    {
        this.updateInner(skill);
        showedForSkill = skill;
        // An already open dialog replays its show-up action on the container instead of showing
        // again.
        if (!this.IsShowed)
        {
            this.Show();
        }
        else
        {
            ShowUpActionPrefab.GetInstance(this.changeContainer.gameObject, this.changeContainer).Run();
        }
    }

    #region IDialog Implementation


    /// <summary>
    /// The IDialog members are implemented explicitly and return this component's own transform and
    /// game object.
    /// </summary>
    Transform IDialog.transform
    {
        get { return transform; }
    }

    GameObject IDialog.gameObject
    {
        get { return gameObject; }
    }
    #endregion

}
