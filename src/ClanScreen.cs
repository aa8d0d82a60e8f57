/*
 * Shows one of two child screens, one for players in a clan and one for players without one. It
 * switches between them when ClanManager's onClanDataChanged or OnlineFeatures' someFBchanged or
 * someSocialSitechanged fire. It also shows the invitation count mark on whichever child is
 * visible. Show subscribes the handlers and Hide removes them, so the two calls must be paired.
 */
using UnityEngine;

public class ClanScreen : GuiRoot
{
	public GuiRoot inClanScreen;
	public GuiRoot notInClanScreen;
	
	public ClanNameInserter nameInserter;
	
	public GuiRoot toShow;
	
	public InviteScreen inviteScreen;
    
    public ShowHideItem[] invitesExplanationMark;
    
    /// <summary>
    /// Starts at -2 so the first invitation count seen differs from it.
    /// </summary>
    private int lastClanNum = -2;
	
	/// <summary>
	/// Parameters saved by LoadParameters are handed to the chosen child screen and then cleared.
	/// </summary>
	public override void Show()
	{
		nameInserter.preset();
		
		InGameSerializedSingleton<ClanManager>.Instance.onClanDataChanged += clanDataChanged;

		InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += clanDataChanged;
		InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged += clanDataChanged;
		
		base.Show();
		
		toShow.LoadParameters(parameters);
		toShow.Show();
		parameters = null;
	    
        showInvitesExplanationMark();
        FunSingleton<ExplanantionMarks>.Instance.invitationChanged += showInvitesExplanationMark;

        InGameSerializedSingleton<Settings>.Instance.tryAskForNotifications(Settings.NotificationAskType.Clan);
	}

    /// <summary>
    /// Mark 0 belongs to the in-clan screen and mark 1 to the other. A mark is passed true only
    /// when the count differs from the last call, showInProgres is false and its screen is the one
    /// shown. A count of 0 hides all marks.
    /// </summary>
    void showInvitesExplanationMark()
    {
        var num = FunSingleton<ExplanantionMarks>.Instance.invitationNum;

        if (num != 0)
        {
            #region legacy
            for (int i = 0; i < invitesExplanationMark.Length; i++)
            {
                invitesExplanationMark[i].show((num != lastClanNum) && !showInProgres && ((toShow == inClanScreen && i == 0) || (toShow == notInClanScreen && i == 1)), num);
            }
            #endregion
        }
        else
        {
            for (int i = 0; i < invitesExplanationMark.Length; i++)
            {
                invitesExplanationMark[i].hide();
            }
        }

        lastClanNum = num;
    }
	
	public override void Hide()
	{
	    FunSingleton<ExplanantionMarks>.Instance.invitationChanged -= showInvitesExplanationMark;

		InGameSerializedSingleton<ClanManager>.Instance.onClanDataChanged -= clanDataChanged;
		
		InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= clanDataChanged;
		InGameSerializedSingleton<OnlineFeatures>.Instance.someSocialSitechanged -= clanDataChanged;
		
		base.Hide();
		
		if (toShow != null)
		{
			toShow.Hide();
		}
	}
	
	/// <summary>
	/// Picks the child screen from ClanManager's inClan flag.
	/// </summary>
	public override void UpdateContent()
	{
		base.UpdateContent();
		
		if (InGameSerializedSingleton<ClanManager>.Instance.inClan)
		{
			toShow = inClanScreen;
		}
		else
		{
			toShow = notInClanScreen;
		}
	}
	
	object[] parameters;
	public override void LoadParameters(params object[] Parameters)
	{
		base.LoadParameters(Parameters);
		
		this.parameters = Parameters;
	}
	
	/// <summary>
	/// Offline goes back to the missions subscreen. Otherwise the child matching inClan is shown or
	/// refreshed and the other hidden; an already shown not-in-clan screen is left as it is.
	/// </summary>
	void clanDataChanged()
	{
		if (!InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
		{
			ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.SwitchToGui(ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_Missions);
		}
	    else if(InGameSerializedSingleton<ClanManager>.Instance.inClan)
	    {
            if (inClanScreen.IsShowed)
            {
                inClanScreen.UpdateContent();
            }
            else
            {
                inClanScreen.Show();

                if (notInClanScreen.IsShowed)
                    notInClanScreen.Hide();

                toShow = inClanScreen;
            }
	    }
	    else
	    {
            if (notInClanScreen.IsShowed)
            {

            }
            else
            {
                if(inClanScreen.IsShowed)
                    inClanScreen.Hide();
                notInClanScreen.Show();
                toShow = notInClanScreen;
            }
	    }
	}
}
