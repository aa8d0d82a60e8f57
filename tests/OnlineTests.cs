using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

// Starts the server stand-in (built first if need be) on a free port when GAME_SERVER_URL isn't set (CI sets
// it), before OnlineFeatures reads the address. A shell stops it when the test process ends and closes its input.
static class GameServer
{
	static Process s_server; // kept: its input closes when it is collected

	[ModuleInitializer]
	internal static void Init()
	{
		if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") != null) return;
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		string port = ((IPEndPoint)l.LocalEndpoint).Port.ToString();
		l.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root);
		string project = Path.Combine(root, "stubs", "Server"), bin = Path.Combine(project, "bin");
		if (!Directory.Exists(bin)) Process.Start("dotnet", new[] { "build", project, "-v", "q" }).WaitForExit();
		string dll = Directory.GetFiles(bin, "Server.dll", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTimeUtc).Last();
		ProcessStartInfo psi = new ProcessStartInfo("sh") { RedirectStandardInput = true, RedirectStandardOutput = true };
		foreach (string a in new[] { "-c", "dotnet \"$0\" $1 & read x; kill $!", dll, port }) psi.ArgumentList.Add(a);
		s_server = Process.Start(psi);
		string line;
		while ((line = s_server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
	}
}

// The market, clans and scores through the game's own classes against the server stand-in.
// Each player is a game with its own save folder; the server keeps what they sent.
public class OnlineTests : EngineTest, IDisposable
{
	// Each player's Facebook account (the stand-in's setting): a numeric id of this test, the name, the friends.
	readonly long stamp = DateTime.UtcNow.Ticks / 100;
	string FacebookId(string who) { return (stamp * 10 + who[0] - 'a').ToString(); }

	// The last player leaves (the game saves as on pause) and WHO opens the game in a process of his own (nothing
	// kept in memory), with his Facebook account and friends.
	void Open(string who, params string[] friends)
	{
		if (EngineHost.LoadedLevelName == Scenes.Names[2]) InGameSerializedObject.SaveObjects(true);
		NewProcess();
		EngineHost.PersistentDataPath = Path.Combine(DataPath, who);
		if (!PlayerPrefs.HasKey("TutorialProgressManager")) // past the tutorial's dig
			PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(
				new TutorialProgressManager.TutorialData { finishedMine = 0, allowMissions = true }, typeof(TutorialProgressManager.TutorialData)));
		Environment.SetEnvironmentVariable("FACEBOOK_ID", FacebookId(who));
		Environment.SetEnvironmentVariable("FACEBOOK_NAME", who);
		Environment.SetEnvironmentVariable("FACEBOOK_FRIENDS", string.Join(",", friends.Select(f => FacebookId(f) + ":" + f)));
		Scenes.Start(EngineHost.PersistentDataPath, _ => { });
	}

	// What a game keeps in memory only (its check object, the cached Facebook session) ends with its process.
	static void NewProcess()
	{
		typeof(GameSaver).GetField("checkDataLocal", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(FacebookCommon).GetField("isSessionValidCacheInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	void IDisposable.Dispose()
	{
		NewProcess();
		Dispose();
	}

	// WHO opens the game and signs in to Facebook as the login button does; the game asks the server for an id.
	void Play(string who, params string[] friends)
	{
		Open(who, friends);
		OnlineFeatures online = OnlineFeatures.Instance;
		online.tryLoginFB(null);
		Until(() => online.dataObject.isSet && online.canLoadLDB && friends.All(f => online.isFriend(FacebookId(f), null)));
	}

	// A dig from the map, given up: the results show the leaderboard, whose login button the player taps.
	static void DigAndSignInOnResults()
	{
		UICamera.Click(UnityEngine.Object.FindObjectOfType<MinemapSetter>().mines[0].gameObject);
		EngineHost.Run(30);
		UICamera.Click(ScreenGuiContainer.Instance.BoosterScreen.StartDigButton);
		EngineHost.Run(30);
		EnergyManagerWithBatteries.Instance.forceDie();
		EngineHost.Run(100);
		UICamera.Click(Miner.Instance.reviveDialog.dieButton);
		EngineHost.Run(100);
		UICamera.Click(((LeaderboardInstantier)ScreenGuiContainer.Instance.StatsScreenInstance.ldbTable.contentInstantier).loginButton.gameObject);
	}

	// The results' login button signs the player in; the server's id is saved, and the next
	// start is signed in again under the same id.
	[Fact]
	public void LoginButtonSignsInAndTheOnlineIdIsSaved()
	{
		Open("dora");
		OnlineFeatures online = OnlineFeatures.Instance;
		Assert.False(online.isOnline);
		DigAndSignInOnResults();
		Until(() => online.dataObject.isSet && online.myName == "dora");
		long id = online.dataObject.myId;

		Open("dora");
		Until(() => OnlineFeatures.Instance.canLoadLDB);
		Assert.Equal(id, OnlineFeatures.Instance.dataObject.myId);
		Assert.True(OnlineFeatures.Instance.dataObject.isSet);
	}

	// A run's score reaches the server; a friend signed in on the results sees the table reload once the
	// server's id is back: it shows the player's own row and the friend's score.
	[Fact]
	public void SignInOnResultsShowsOwnRowAndFriendsScore()
	{
		Play("anna");
		int score = Run(120);
		for (int i = 0; i < 50; i++, Thread.Sleep(5)) EngineHost.Step(); // the score's reply comes back
		Open("bob", "anna");
		DigAndSignInOnResults();
		UITableWithPooledContent table = ScreenGuiContainer.Instance.StatsScreenInstance.ldbTable;
		Func<LeaderBoardData[]> rows = () => table.GetComponentsInChildren<LeaderboardGui>().Select(r => r.GetContent() as LeaderBoardData).Where(d => d != null).ToArray();
		Until(() => rows().Any(d => d.playerName == "anna" && d.score == score));
		Assert.Single(rows(), d => d.isMe);
	}

	// Runs frames until the server's reply has been handled (at most 10 s).
	static void Until(Func<bool> done)
	{
		for (Stopwatch w = Stopwatch.StartNew(); w.ElapsedMilliseconds < 10000 && !done();)
		{
			EngineHost.Step();
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	// A run that scores COINS; its end sends the scores.
	static int Run(int coins)
	{
		ScoreManager.Instance.OnPrepareStart(false);
		ScoreManager.Instance.addScore(coins, ScoreManager.scoreType.coins);
		ScoreManager.Instance.SendMessage("OnGameEnd", null);
		Assert.True(ScoreManager.Instance.getHighLdbScore > 0);
		return ScoreManager.Instance.getHighLdbScore;
	}

	string Unique(string prefix) { return prefix + DataPath.Substring(DataPath.Length - 8); }

	// A clan is created, a second player finds it, joins (the clan's details name its founder and
	// member) and leaves it.
	[Fact]
	public void ClanIsCreatedFoundJoinedAndLeft()
	{
		string name = Unique("c");
		Play("anna");
		long founder = OnlineFeatures.Instance.dataObject.myId;
		Assert.True(ClanManager.Instance.tryCreateClan(name, "Anna"));
		Until(() => ClanManager.Instance.inClan);

		Play("bob");
		ClanManager clans = ClanManager.Instance;
		clans.trySearchClans(name);
		Until(() => clans.clanInfoList.Count == 1);
		Assert.Equal(1, clans.clanInfoList[0].memberCount);
		Assert.True(clans.tryJoinClan(new Tuple<long, string>(clans.clanInfoList[0].clanId, "Bob")));
		Until(() => clans.inClan);
		Assert.True(clans.tryGetClanDetails());
		Until(() => clans.savedData.members.Count == 1);
		Assert.Equal(founder, clans.savedData.founder);
		Assert.Equal("Anna", clans.savedData.members[0]._name);

		clans.leaveClan();
		Until(() => !clans.inClan);
		clans.clanInfoList.Clear();
		clans.trySearchClans(name);
		Until(() => clans.clanInfoList.Count == 1);
		Assert.Equal(1, clans.clanInfoList[0].memberCount);
	}

	// A name too long is refused before sending, a taken name by the server; only the first clan pays its crystals.
	[Fact]
	public void ClanNamesAreCheckedAndFirstClanRewardIsPaidOnce()
	{
		string name = Unique("n");
		Play("anna");
		Assert.True(ClanManager.Instance.tryCreateClan(name, "Anna"));
		Until(() => ClanManager.Instance.inClan);

		Play("bob");
		ClanManager clans = ClanManager.Instance;
		Assert.False(clans.tryCreateClan("a clan name too long", "Bob"));
		Assert.True(clans.tryCreateClan(name.ToUpperInvariant(), "Bob"));
		Until(() => DialogGui.Instance.IsShowed);
		Assert.False(clans.inClan);
		int crystals = SpecialInvetory.Instance.DiamondsCount; // the Facebook login's reward

		Assert.True(clans.tryCreateClan(name + "b", "Bob"));
		Until(() => clans.inClan);
		Assert.Equal(crystals + ClanManager.firstClanReward, SpecialInvetory.Instance.DiamondsCount);
		clans.leaveClan();
		Until(() => !clans.inClan);
		Assert.True(clans.tryCreateClan(name + "c", "Bob"));
		Until(() => clans.inClan);
		Assert.Equal(crystals + ClanManager.firstClanReward, SpecialInvetory.Instance.DiamondsCount);
	}

	// The founder invites a player, who finds the invitation and joins through it; the founder kicks him out and his game learns it.
	[Fact]
	public void InvitedPlayerJoinsAndIsKicked()
	{
		Play("bob");
		long bob = OnlineFeatures.Instance.dataObject.myId;
		Play("anna");
		ClanManager clans = ClanManager.Instance;
		Assert.True(clans.tryCreateClan(Unique("i"), "Anna"));
		Until(() => clans.inClan);
		bool invited = false;
		clans.inviteFriendToClan(bob, ok => invited = ok);
		Until(() => invited);

		Play("bob");
		clans = ClanManager.Instance;
		clans.invitationsCheck(true);
		Until(() => clans.invitations.Count == 1);
		Assert.True(clans.tryJoinClan(new Tuple<long, string>(clans.invitations[0].clanId, "Bob")));
		Until(() => clans.inClan && clans.invitations.Count == 0);

		Play("anna");
		clans = ClanManager.Instance;
		clans.tryGetClanDetails(); // asked already when signed in
		Until(() => clans.savedData.members.Count == 1);
		clans.kickClan(bob);
		Until(() => clans.savedData.members.Count == 0);

		Play("bob");
		ClanManager.Instance.tryGetClanDetails();
		Until(() => !ClanManager.Instance.inClan);
	}

	// A clan member's run counts to the clan's week on the clan leaderboard; the clan's quests load.
	[Fact]
	public void MembersRunCountsOnClanLeaderboardAndQuestsLoad()
	{
		Play("anna");
		ClanManager clans = ClanManager.Instance;
		Assert.True(clans.tryCreateClan(Unique("q"), "Anna"));
		Until(() => clans.inClan);
		int score = Run(120);
		for (int i = 0; i < 50; i++, Thread.Sleep(5)) EngineHost.Step(); // the score's reply comes back
		clans.getClanLeaderboardData();
		Until(() => clans.getMyClanLDBObject != null);
		Assert.Equal(score, clans.getMyClanLDBObject.xp);
		Assert.True(clans.loadClanQuestData());
		Until(() => !clans.loadQuestInProgress);
		Assert.Equal(3, clans.clanQuestsData.missions.Count);
	}

	// Anna puts an item on the market through its dialog, at the price the price dialog offers (the item's cost).
	EquipmentItemData Offer()
	{
		EquipmentItemData item = EquipmentInventory.Instance.Add(ResourcesManager.Instance.equipments["Basic helmet"], EquipmentItemData.EquipmentGenerateType.basicItem);
		BigDialog.instance.showBigSellDialog(item);
		UICamera.Click(BigDialog.instance.button1);
		GameObject ok = InputDialog.Instance.okButton; // an inactive stand-in object in this scene, so its handler is called
		UIEventListener.Get(ok).onClick(ok);
		Until(() => item.guId.Length > 0);
		Assert.Equal(item.cost, item.onlineCost);
		return item;
	}

	// The market screen opens with the current offer: the server's items come with it.
	OnlineMarket.OnlineItemToBuy Find(EquipmentItemData item)
	{
		MarketManager.Instance.getCurrentOffer();
		Until(() => MarketManager.Instance.mData.equipmentList.Any(i => i.id == item.guId));
		return MarketManager.Instance.mData.equipmentList.First(i => i.id == item.guId);
	}

	// The player gives a helmet to his one friend, TO: the sell dialog's friends button lists the friend with a gift button.
	void Gift(string to)
	{
		OnlineFeatures online = OnlineFeatures.Instance;
		Assert.True(online.getFriendsToGift(true));
		Until(() => online.friendsToGift.Count == 1);
		int held = EquipmentInventory.Instance.getCountItemWithBaseName("Basic helmet");
		EquipmentItemData item = EquipmentInventory.Instance.Add(ResourcesManager.Instance.equipments["Basic helmet"], EquipmentItemData.EquipmentGenerateType.basicItem);
		BigDialog.instance.showBigSellDialog(item);
		UICamera.Click(BigDialog.instance.button2);
		ClanMemberWithButton row = null;
		Until(() => (row = BigDialog.instance.giftDialog.table.GetComponentsInChildren<ClanMemberWithButton>().SingleOrDefault(r => r.GetContent() != null)) != null);
		Assert.Equal(to, row.playerName.text);
		UICamera.Click(row.button);
		Until(() => EquipmentInventory.Instance.getCountItemWithBaseName("Basic helmet") == held);
	}

	// A gift to a friend who plays: it arrives with his next check and goes into his inventory.
	[Fact]
	public void GiftReachesFriendsInventory()
	{
		Play("bob");
		Play("anna", "bob");
		Gift("bob");

		Play("bob");
		TutorialProgressManager.Instance.equipmentAllowed = true; // past the crafting lessons
		OnlineFeatures.Instance.checkGifts(true);
		Until(() => BigDialog.instance.IsShowed);
		UICamera.Click(BigDialog.instance.button2);
		Assert.Equal(1, EquipmentInventory.Instance.getCountItemWithBaseName("Basic helmet"));
	}

	// The seller's next start shows her sold item's notice and two friends' gifts one after another
	// (what comes while another is up waits for it); she holds both gifts.
	[Fact]
	public void SoldNoticeAndTwoGiftsShowInTurnAtStart()
	{
		Play("anna");
		TutorialProgressManager.Instance.equipmentAllowed = true; // past the crafting lessons
		EquipmentItemData item = Offer();
		Play("bob", "anna");
		Gift("anna");
		SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, item.onlineCost);
		MarketManager.Instance.buyEquipment(Find(item));
		Until(() => MarketManager.Instance.mData.equipmentList.Count == 0);
		Play("carl", "anna");
		Gift("anna");

		Open("anna");
		for (int i = 0; i < 3; i++)
		{
			Until(() => BigDialog.instance.IsShowed);
			Tap(BigDialog.instance.button2);
		}
		Assert.Equal(2, EquipmentInventory.Instance.getCountItemWithBaseName("Basic helmet"));
		Assert.Equal(item.onlineCost, SpecialInvetory.Instance.CoinsCount);
	}

	// On the sign-in stand-ins: not signed in, the game stays offline: the mine's leaderboard is the offline
	// one with the player in it, and the market offers its ingredients without asking the server for equipment.
	[Fact]
	public void NotSignedInGameStaysOffline()
	{
		Scenes.Start(DataPath, _ => { });
		Assert.False(OnlineFeatures.Instance.isOnline);
		List<LeaderBoardData> ldb = LeaderboardControler.Instance.getDataForSelectedMine();
		Assert.Single(ldb, d => d.isMe);
		Assert.True(ldb.Count > 1);
		Tuple<List<InventoryItem>, List<OnlineMarket.OnlineItemToBuy>> offer = MarketManager.Instance.getCurrentOffer();
		Assert.NotEmpty(offer.Value1);
		Assert.Empty(offer.Value2);
		Assert.False(MarketManager.Instance.mData.lastEquipmentError);
	}
}
