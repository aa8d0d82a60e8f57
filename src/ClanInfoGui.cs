/*
 * Displays one clan entry from a ClanManager.ClanInfo in a list: name, message, level and member
 * count. When dumpData is under 100 it also shows one pooled row per member, stacked below.
 * LoadFromContent returns the old rows to the pool, builds new ones, sizes the area with
 * setRolledUp and fills the labels. returnToPool frees the rows and the content before marking
 * itself free. The join button opens the name prompt for joining this clan. The deny button
 * declines the invitation from each listed member.
 */
using System.Collections.Generic;
using UnityEngine;

// dumpData of 100 and above marks a clan without friends in it; 10 marks an invitation.
public class ClanInfoGui : Gui, IGuiContainable
{
	public UILabel clanName;
	public UILabel message;
	public UILabel level;
	public UILabel memberCount;
	public GameObject joinButton;
	public GameObject denyButton;

	public ClanMemberGui memberRowPrefab;
	public Transform membersParent;
	public float memberRowHeight = 120f;
	public float messageHeight = 60f;

	private ClanManager.ClanInfo data;
	private List<ClanMemberGui> memberRows = new List<ClanMemberGui>();

	protected override void Awake()
	{
		base.Awake();
		if (joinButton != null)
		{
			UIEventListener.Get(joinButton).onClick += delegate(GameObject go)
			{
				if (data == null)
				{
					return;
				}
				// Outside a clan, an empty name goes to the join prompt.
				string myName = ClanManager.Instance.inClan ? ClanManager.Instance.savedData.myName : string.Empty;
				ClanNameInserter.Instance.showForJOIN(new Tuple<long, string>(data.clanId, myName));
			};
		}
		if (denyButton != null)
		{
			UIEventListener.Get(denyButton).onClick += delegate(GameObject go)
			{
				// The members attached to an invitation are the players who sent it.
				if (data != null)
				{
					foreach (ClanManager.ClanMember member in data.members)
					{
						ClanManager.Instance.denyInvitation(member.id);
					}
				}
			};
		}
	}

	private Vector2 BaseSize
	{
		get
		{
			// A zero DefaultSize falls back to the current Size.
			return Area.DefaultSize != Vector2.zero ? Area.DefaultSize : Area.Size;
		}
	}

	private static bool ShowsMembers(int dumpData)
	{
		return dumpData < 100;
	}

	/// <summary>
	/// Example: base 200, a message, 3 members and dumpData 5 give 200 + 60 + 360 = 620. With
	/// dumpData 105 the rows are left out, giving 260.
	/// </summary>
	public float getSizeY(int count, string clanMessage, int dumpData)
	{
		float y = BaseSize.y;
		if (!string.IsNullOrEmpty(clanMessage))
		{
			y += messageHeight;
		}
		if (ShowsMembers(dumpData))
		{
			y += count * memberRowHeight;
		}
		return y;
	}

	public float getSizeX(int dumpData)
	{
		return BaseSize.x;
	}

	public object GetContent()
	{
		return data;
	}

	public void LoadFromContent(object content)
	{
		data = content as ClanManager.ClanInfo;
		if (data == null)
		{
			Debug.LogError("WRONG CONTENT FOR ClanInfoGui " + name);
			return;
		}
		freeMemberRows();
		if (ShowsMembers(data.dumpData) && memberRowPrefab != null)
		{
			// Rows start below the message when there is one, and each next row sits
			// memberRowHeight lower: 0, −120, −240 without a message.
			float y = string.IsNullOrEmpty(data.message) ? 0f : -messageHeight;
			foreach (ClanManager.ClanMember member in data.members)
			{
				// Each row comes from the prefab's pool and goes back through returnToPool in
				// freeMemberRows.
				ClanMemberGui row = memberRowPrefab.PoolInstantiate() as ClanMemberGui;
				row.transform.parent = membersParent != null ? membersParent : transform;
				row.transform.localScale = Vector3.one;
				row.transform.localPosition = new Vector3(0f, y, 0f);
				row.LoadFromContent(member);
				row.Show();
				memberRows.Add(row);
				y -= memberRowHeight;
			}
		}
		setRolledUp();
		UpdateContent();
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
		if (data == null)
		{
			return;
		}
		clanName.text = data.clanName;
		if (message != null)
		{
			message.text = data.message ?? string.Empty;
			message.gameObject.SetActive(!string.IsNullOrEmpty(data.message));
		}
		if (level != null)
		{
			level.text = data.level.ToString();
		}
		if (memberCount != null)
		{
			memberCount.text = data.memberCount.ToString();
		}
		if (denyButton != null)
		{
			// The deny button shows when the last two digits are 10 or more: 10 and 110 show it, 5
			// and 105 do not.
			denyButton.SetActive(data.dumpData % 100 >= 10);
		}
		foreach (ClanMemberGui row in memberRows)
		{
			row.UpdateContent();
		}
	}

	private void freeMemberRows()
	{
		foreach (ClanMemberGui row in memberRows)
		{
			row.returnToPool();
		}
		memberRows.Clear();
	}

	public void returnToPool()
	{
		freeMemberRows();
		data = null;
		MarkAsPoolFree();
	}

	public Vector2 getMySize()
	{
		return Area.Size;
	}

	public void setRolledUp()
	{
		if (data != null)
		{
			Area.Size = new Vector2(getSizeX(data.dumpData), getSizeY(data.members.Count, data.message, data.dumpData));
		}
	}
}
