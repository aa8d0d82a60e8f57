// The online parts of the game scene: Facebook allowed, the market's login button, the gift dialog's friends, the sizes of the
// results' leaderboard table.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static partial void SetOnline(Component[] all)
	{
		foreach (OnlineFeatures o in all.OfType<OnlineFeatures>())
		{
			// Facebook, whose stand-in signs the local player in, and the platform's game service (its sign-in answers not signed in)
			o.allowFacebook = true;
			o.allowSocialPlatform = true;
		}
		foreach (MarketScreen m in all.OfType<MarketScreen>().Where(m => m.fbLogin.transform.parent != m.noOnline.transform))
		{
			// the login button shows with the market's note that the player is offline
			m.fbLogin.transform.parent = m.noOnline.transform;
			m.fbLogin.SetActive(true);
		}
		foreach (BigDialog b in all.OfType<BigDialog>().Where(b => b.giftDialog != null && b.giftDialog.inviteFB != null && TemplateOf(b.transform) == null))
		{
			// the sell dialog's friend list picks whom to send the item to (no invite button: the gift mode), a row per friend
			Object.DestroyImmediate(b.giftDialog.inviteFB);
			b.giftDialog.inviteFB = null;
			UITableWithPooledContent table = b.giftDialog.table;
			table.contentHandler = Part<GiftFriendsContentHandler>(table, "friends");
			GiftFriendsInstantier maker = Part<GiftFriendsInstantier>(table, "instantier");
			maker.member = Part<ClanMemberWithButton>(maker, "member");
			Add<GuiAreaSimple>(maker.member.gameObject).Size = new Vector2(1100f, 150f);
			MakeTemplate(maker.member.gameObject);
			table.contentInstantier = maker;
		}
		foreach (StatsScreen st in all.OfType<StatsScreen>())
		{
			LeaderboardInstantier maker = st.ldbTable.contentInstantier as LeaderboardInstantier;
			if (maker == null || maker.ldbGuiPrefab.Area == null || maker.ldbGuiPrefab.Area.Size != Vector2.zero)
			{
				continue;
			}
			// the table's own panel, which shows eight rows at a time, each as wide as the panel
			if (st.ldbTable.dragPanel.transform.parent != st.ldbTable.transform)
			{
				st.ldbTable.dragPanel = Part<UIDraggablePanel>(st.ldbTable, "dragPanel");
			}
			st.ldbTable.myPanel = st.ldbTable.dragPanel.panel;
			st.ldbTable.myPanel.clipRange = new Vector4(0f, -400f, 700f, 800f);
			maker.ldbGuiPrefab.Area.Size = new Vector2(700f, 100f);
			// the login button above the rows, which the table's first (empty) place leaves room for
			maker.loginButton.table = st.ldbTable;
			maker.loginButton.transform.parent = st.ldbTable.transform;
			maker.loginButton.gameObject.SetActive(true);
		}
	}
}
