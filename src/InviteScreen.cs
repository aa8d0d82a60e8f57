/*
 * Shows the clan invitation list, or a status label while ClanManager's invitation request is
 * pending or has failed, and schedules the next check. ShowStarted starts a check and picks one of
 * three states. invitationChanged is attached by menuShow and removed by menuHide, and it reacts
 * to each result. tryAskForInvitation counts checkAfter down by frame time and asks again once it
 * drops below zero. checkAfter holds seconds: 360 after a success, 120 after a failure, and
 * float.MaxValue while waiting for a result.
 */
using System;
using UnityEngine;
public class InviteScreen : GuiRoot
{
	public UILabel connectionText;
	
	public UITableWithPooledContent table;
	public ClanInviteDialog clanInviteDialog;
	
	bool showInvite = false;// force-show invite from main menu
	/// <summary>
	/// Seconds left before tryAskForInvitation asks again. While it is float.MaxValue the countdown
	/// never reaches zero, so nothing is asked until a result sets a real delay.
	/// </summary>
	float checkAfter = float.MaxValue;
	
	public override void ShowStarted()
	{
		base.ShowStarted();
		InGameSerializedSingleton<ClanManager>.Instance.invitationsCheck();
		// A request is still in flight, so the countdown stops; invitationChanged sets the next
		// delay when the answer arrives.
		if (InGameSerializedSingleton<ClanManager>.Instance.invitationAskInProgress)
		{
			connectionText.gameObject.SetActive(true);
			connectionText.text = "connecting";
			checkAfter = float.MaxValue;
		}
		else if (InGameSerializedSingleton<ClanManager>.Instance.invitationsError 
			&& 
			(InGameSerializedSingleton<ClanManager>.Instance.invitations.Count < 1 && (InGameSerializedSingleton<ClanManager>.Instance.inClan == false || InGameSerializedSingleton<ClanManager>.Instance.clanAsks.Count < 1))
			)
		{
			// Reached only when the request failed and there is nothing to list: no invitations,
			// and either no clan or no clan asks. Otherwise the table is shown despite the error.
			connectionText.gameObject.SetActive(true);
			connectionText.text = "db_failed";
			checkAfter = 120;
		}
		else
		{
			connectionText.gameObject.SetActive(false);
			table.Show();
			// 60*6 = 360 seconds until the next check after a good state.
			checkAfter = 60*6;
		}
	}
	public override void ShowFinished()
	{
		base.ShowFinished();
		// LoadParameters sets showInvite for mode 1, and it is cleared here so the dialog opens on
		// that one show only.
		if (showInvite)
		{
			clanInviteDialog.Show();
		}
		showInvite = false;
	}
	public override void HideStarted()
	{
		base.HideStarted();
		table.Hide();
	}
	
	void invitationChanged(bool ok)
	{
		if (IsShowed)
		{
			if (ok)
			{
				connectionText.gameObject.SetActive(false);
				if (table.IsShowed)
				{
					table.UpdateContent();
				}
				else
				{
					checkAfter = 60*6;
					table.Show();
				}
			}
			else
			{
				// On failure an already visible table stays as it is; the error text appears only
				// when no table is up.
				checkAfter = 120;
				if (table.IsShowed == false)
				{
					connectionText.text = "db_failed";
					connectionText.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			// While the screen is hidden, a result only reschedules the next check.
			if (ok)
				checkAfter = 60*6;
			else
				checkAfter = 120;
		}
	}
	
	public override void LoadParameters (params object[] Parameters)
	{
		base.LoadParameters (Parameters);
		if (Parameters != null && Parameters.Length > 0 && Parameters[0] is int)
		{
			int mode = (int)Parameters[0];
			if (mode == 1)
				showInvite = true;
		}
	}
	
	public void menuShow()
	{
		checkAfter = float.MaxValue;
		InGameSerializedSingleton<ClanManager>.Instance.invitationsChanged += invitationChanged;
	}
	public void menuHide()
	{
		checkAfter = float.MaxValue;
		InGameSerializedSingleton<ClanManager>.Instance.invitationsChanged -= invitationChanged;
	}
	public void tryAskForInvitation()
	{
		// Subtracting Time.deltaTime counts real seconds only if this runs once per frame.
		checkAfter -= Time.deltaTime;
		if (checkAfter<0)
		{
			checkAfter = 60*6;
			InGameSerializedSingleton<ClanManager>.Instance.invitationsCheck();
			if (IsShowed == true && InGameSerializedSingleton<ClanManager>.Instance.invitationAskInProgress)
			{
				connectionText.text = "connecting";
			}
		}
	}
}
