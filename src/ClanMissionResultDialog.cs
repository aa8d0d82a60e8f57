/*
 * Shows the results of the last clan missions and pays out their coin and crystal rewards.
 * UpdateContent fills up to three mission rows and clones the first row when more are needed. It
 * adds coins from each mission whose formaterData[0] is not above formaterData[1], and it adds
 * crystals only when every shown mission passes that test. Payment is limited by
 * ClanManager.missionReward, whose remaining amounts shrink after each payout. ShowFinished and
 * HideStarted register the dialog with the dialog manager and toggle the shared background.
 */
using System;
using UnityEngine;

public class ClanMissionResultDialog : GuiRoot,IDialog
{
	public GameObject[] buttons;

    public UILabel megaText;
	public UILabel buttonText;
	public UILabel titletext;
	public Transform xButton;
	public Transform bg;
	public ByTextSizeChanger buttonSizeChanger;

	public MissionRewardLoader megaReward;

    public GuiElement_Mission missionOne;
    GuiElement_Mission[] ms = new GuiElement_Mission[3];
    SpinnerItem.SpinnerItemData megaRewardContent;

	private static ClanMissionResultDialog _instance;
	public static ClanMissionResultDialog instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ClanMissionResultDialog>();
			}
			return _instance;
		}
	}
	void OnDestroy()
	{
		_instance = null;
	}

	protected override void Awake()
	{
        base.Awake();
		_instance = this;
		gameObject.SetActive(false);
		for (int i = 0; i < buttons.Length; ++i)
		{
			UIEventListener.Get(buttons[i]).onClick += (o)=>
			{
				DoClose();
			};
		}
        // A title height above 0.783 makes the background taller and moves the close button up by
        // the excess times 150, rounded up; 0.8 gives ceil(2.55) = 3 units.
        float sizeFix = titletext.relativeSize.y - 0.783f;
        if (sizeFix > 0.0f)
        {
            float pixs = Mathf.Ceil(sizeFix*150f);
            Vector3 tmp = bg.localScale;
            tmp.y += pixs;
            bg.localScale = tmp;
            tmp = xButton.localPosition;
            tmp.y += pixs;
            xButton.localPosition = tmp;
        }
	}

	public override void ShowStarted()
	{
		Vector3 tPos = transform.localPosition;
		// The z position grows by 14 on every show, and DialogBG is shown at that new depth.
		tPos.z += 14;
		transform.localPosition = tPos;

		DialogBG.instance.showForZ(tPos.z);
		base.ShowStarted();
	}

    public override void ShowFinished()
    {
        base.ShowFinished();
        GuiManager.Instance.dialogManager.RegisterOpen(this);
    }

    public override void HideStarted()
    {
        DialogBG.instance.hide();
        GuiManager.Instance.dialogManager.RegisterHide(this);
        base.HideStarted();
    }

	public void DoClose()
	{
		Hide();
	}

    public override void UpdateContent()
    {
        base.UpdateContent();

        if(ClanManager.Instance.clanQuestsData.lastMissions!=null)
        {
            
            int coinSum = 0;
            int crystalSum = 0;
            bool succesReward = true;
            bool gotOne = false;
            for (int i=0;i<3 && i<ClanManager.Instance.clanQuestsData.lastMissions.Count;++i)
            {
                // Rows are created lazily and kept in ms. Index 0 reuses missionOne, and later
                // rows are copies under the same parent placed 230 units lower per index, so row 2
                // sits 460 below the first.
                if(ms[i]==null)
                {
                    if(i==0)
                    {
                        ms[i] = missionOne;
                    }
                    else
                    {
                        GuiElement_Mission exp = (GameObject.Instantiate(missionOne) as GuiElement_Mission);
                        Transform tr = exp.transform;
                        tr.parent = missionOne.transform.parent;
                        tr.localScale = Vector3.one;
                        tr.localPosition = missionOne.transform.localPosition + new Vector3(0,-230*i,0);
                        ms[i] = exp;
                    }
                }
                ms[i].LoadFromContent(ClanManager.Instance.clanQuestsData.lastMissions[i]);
                
                // A mission counts as won when formaterData[0] is not greater than
                // formaterData[1]; succesReward needs every shown mission won, and gotOne needs
                // any.
                bool gotOneMission = ((int)(ClanManager.Instance.clanQuestsData.lastMissions[i].formaterData[0]) <= (int)(ClanManager.Instance.clanQuestsData.lastMissions[i].formaterData[1]));
                
                if(gotOneMission && SpecialInvetory.Instance.haveCoinDoubler)
                {
                    ms[i].missionReward.x2.SetActive(true);
                }
                
                if(gotOneMission)
                {
                    coinSum += ClanManager.Instance.clanQuestsData.lastMissions[i].reward.count;
                }

                succesReward = succesReward && gotOneMission;
                gotOne = gotOne || gotOneMission;
            }

            megaText.text = succesReward?"clan_mission_complete":"clan_mission_notcomplete";
		    buttonText.text = succesReward?"clan_mission_ok_won": gotOne ? "NICEEE!" : "clan_mission_ok";
            
		    buttonSizeChanger.Start();

		    if (megaRewardContent == null)
		    {
			    megaRewardContent = new SpinnerItem.SpinnerItemData();
		        megaRewardContent.rewardType = SpinnerItem.SpinnerItemData.RewardType.crystal;
		    }
            // The shown crystal amount is lastQuestCrystals even when missions failed; only
            // succesReward makes it payable.
            megaRewardContent.count = ClanManager.Instance.lastQuestCrystals;
		    megaReward.LoadFromContent(megaRewardContent);

		    //try to give the reward!!
            
            if(succesReward)
            {
                crystalSum = ClanManager.Instance.lastQuestCrystals;
            }

            if(coinSum>0 || crystalSum>0)
            {
                Tuple<int,int> missionReward = ClanManager.Instance.missionReward;
                // Payment is all or nothing. With 50 coins and 0 crystals remaining, earning 60
                // coins pays nothing and leaves the balance unchanged. Earning 40 pays 40, or 80
                // with the coin doubler, and leaves 10, because only the undoubled coinSum is
                // subtracted.
                if(coinSum<=missionReward.Value1 && crystalSum <= missionReward.Value2)
                {
		            SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, crystalSum,false);
                    SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, coinSum*(SpecialInvetory.Instance.haveCoinDoubler ? 2 : 1),false);
                    SpecialInvetory.Instance.SaveImmediately();

                    missionReward.Value1 -= coinSum;
                    missionReward.Value2 -= crystalSum;

                    ClanManager.Instance.missionReward = missionReward;
                }
            }
        }
    }
    #region IDialog implementation
    Transform IDialog.transform {
        get {
            return transform;
        }
    }
    GameObject IDialog.gameObject {
        get {
            return gameObject;
        }
    }
    #endregion
}
