/*
 * Fills one pooled clan-member row. LoadFromContent stores the member and sets the outfit and
 * level. UpdateContent then sets the name, the label and which buttons show, by comparing the
 * row's id with the local player's id and the founder's id. The row listens for member name
 * updates only between ShowStarted and HideStarted, so a hidden row is not refreshed. The
 * leave/kick button opens a confirm dialog: on the player's own row it leaves the clan, on any
 * other row it kicks that member.
 */
using UnityEngine;


public class ClanMemberGui : Gui, IGuiContainable
{
    public UILabel playerName;

    public UILabel level;
    public MinerEquipmentSetter miner;

    public ClanManager.ClanMember data;

    public GameObject leaveKickButton;
    public GameObject pokeButton;
    public UILabel founderLabel;

    public ClanMemberGui()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(leaveKickButton).onClick += delegate(GameObject o)
        {
            if (data.id == OnlineFeatures.Instance.dataObject.myId)
            {
                DialogGui.Instance.showTextAndTwoButtons(Language.Get("REALY_LEAVE_TITLE"), Language.Get("REALY_LEAVE"), Language.Get("Cancel"), Language.Get("LEAVE"), null, null, delegate(object co) { ClanManager.Instance.leaveClan(); }, null, null, null);
            }
            else
            {
                DialogGui.Instance.showTextAndTwoButtons(Language.Get("REALY_KICK_TITLE"), string.Format(Language.Get("REALY_KICK"), this.playerName.text), Language.Get("Cancel"), Language.Get("KICK"), null, null, delegate(object co) { ClanManager.Instance.kickClan(data.id); }, null, null, null);
            }
        };
        

        UIEventListener.Get(pokeButton).onClick += delegate(GameObject o)
        {
            // Setting dumpState to -2 keeps it above -99, so a later UpdateContent will not show
            // the poke button again for this member.
            data.dumpState = -2;
            pokeButton.SetActive(false);
            ClanManager.Instance.tryPoke(data.id);
        };
    }

    public override void ShowStarted()
    {
        base.ShowStarted();
        ClanManager.Instance.memberNameUpdated += UpdateContent;
    }
    public override void HideStarted()
    {
        base.HideStarted();
        ClanManager.Instance.memberNameUpdated -= UpdateContent;
    }

    public override void Show()
    {
        base.Show();
        miner.Show();
    }
    public override void Hide()
    {
        base.Hide();
        miner.Hide();
    }

    
    public override void UpdateContent()
    {
        base.UpdateContent();

        playerName.text = data.getName;



        // Poke shows only when dumpState is below -99, e.g. -100. The own-row branch below hides
        // it again whatever the state.
        pokeButton.SetActive(data.dumpState < -99);

        if (data.id == OnlineFeatures.Instance.dataObject.myId)
        {
            
            founderLabel.text = "ME";
            founderLabel.enabled = true;
            pokeButton.SetActive(false);
        }
        else
            if (ClanManager.Instance.founder == data.id)
        {
            founderLabel.text = "founder";
            founderLabel.enabled = true;
        }
        else
        {
            founderLabel.enabled = false;
        }
        
        // The founder sees this button on every row. Other members see it only on their own row,
        // where it means leave.
        leaveKickButton.SetActive(ClanManager.Instance.founder == OnlineFeatures.Instance.dataObject.myId
                                  || data.id == OnlineFeatures.Instance.dataObject.myId);
    }

    public object GetContent()
    {
        return data;
    }

    public void LoadFromContent(object content)
    {

        // Content of the wrong type is logged and ignored, so the previous data stays in place.
        if (!(content is ClanManager.ClanMember))
        {
            Debug.LogError("[ClanMemberGui] - WRONG loaded object");
            return;
        }
        this.data = content as ClanManager.ClanMember;
        this.miner.setEquipmentList(data.items, data.charakter);

        if (data.level >= 0)
        {
            // The stored level is zero-based, so 4 is shown as 5, formatted with the localized
            // levelX pattern. A negative level hides the label.
            level.text = (data.level + 1).ToString(Language.Get("levelX"));
            level.gameObject.SetActive(true);
        }
        else
        {
            level.gameObject.SetActive(false);
        }
    }

	public void returnToPool() {
		MarkAsPoolFree();
	}

    public Vector2 getMySize()
    {
        return Area.Size;
    }
    public void setRolledUp()
    {
    }
}
