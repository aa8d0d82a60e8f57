using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Start and save. The start reaches the game scene, every saved object survives a save and a fresh
// start, scene 0 reloads into a working game; and the rules the save rests on.
public class SaveTests : EngineTest, IDisposable
{
	// The online id GameSaver keeps lives as long as the process: each test starts as a new one would.
	public SaveTests()
	{
		ForgetOnlineId();
	}

	void IDisposable.Dispose()
	{
		ForgetOnlineId();
		Dispose();
	}

	static void ForgetOnlineId()
	{
		typeof(GameSaver).GetField("checkDataLocal", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// A save past the first (tutorial) dig, so the game opens the main menu.
	void StartGame(bool pastTutorial = true)
	{
		if (pastTutorial)
		{
			PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(
				new TutorialProgressManager.TutorialData { finishedMine = 0 }, typeof(TutorialProgressManager.TutorialData)));
		}
		Scenes.Start(DataPath, s => { });
		EngineHost.Run(30);
		Assert.Equal("GameScene", EngineHost.LoadedLevelName);
	}

	static Dictionary<string, string> Saved()
	{
		// SaveManager.SaveAll reads the seventh saved object as MineManager
		Assert.IsType<MineManager>(InGameSerializedObject.ObjectsToSerialize[6]);
		// less those that the start moves on: the map coin and energy refill dates, the previous experience
		return InGameSerializedObject.ObjectsToSerialize.Where(o => !(o is MineManager || o is EnergyManagerWithBatteries || o is LevelManager)).ToDictionary(o => o.name, o => GameSaver.SerializeObjectToString(o.SerializedObject, o.SerializeType));
	}

	[Fact]
	public void StartReachesGameSceneAndEverySavedObjectSurvivesSaveAndFreshStart()
	{
		StartGame();
		LevelManager.Instance.addExperience(30);
		SpecialInvetory wallet = SpecialInvetory.Instance;
		wallet.Add(wallet.DiamondItem, 1000);
		MineManager mines = MineManager.Instance;
		DataForMine locked = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences().First(m => !mines.isMineUnlocked(m) && m.lockType != DataForMine.LockType.notInAlpha);
		int cost = mines.unlockCost(locked, false);
		Assert.True(mines.unlockAndPay(locked, false));
		InGameSerializedObject.SaveObjects();
		Dictionary<string, string> before = Saved();
		Assert.True(before.Count >= 19);

		StartGame(false);

		Dictionary<string, string> after = Saved();
		Assert.All(before, d => Assert.Equal(d.Key + d.Value, d.Key + after[d.Key]));
		Assert.Equal(30, LevelManager.Instance.experiences);
		Assert.Equal(1000 - cost, SpecialInvetory.Instance.DiamondsCount);
		Assert.True(MineManager.Instance.isMineUnlocked(FunSingleton<MinesInstanceManager>.Instance.GetAllReferences().First(m => m.name == locked.name)));
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// EndScreen's newer-data prompt: "reload from server" reloads scene 0, and the game comes back up.
	[Fact]
	public void ReloadFromMenuPromptOpensSceneZeroAndTheGameComesBack()
	{
		StartGame();
		LevelManager.Instance.addExperience(7);
		InGameSerializedObject.SaveObjects();
		GameSaver.newerDataLoaded(1);
		EngineHost.Run(5);
		Assert.True(DialogGui.Instance.IsShowed);

		UICamera.Click(DialogGui.Instance.rightButton);
		EngineHost.Step();
		Assert.Equal(0, EngineHost.LoadedLevel);
		EngineHost.Run(60);

		Assert.Equal("GameScene", EngineHost.LoadedLevelName);
		Assert.True(ScreenGuiContainer.Instance.MainScreenInstance.IsShowed);
		Assert.Equal(7, LevelManager.Instance.experiences);
		Saved();
		Assert.All(InGameSerializedObject.ObjectsToSerialize, o => Assert.True(o != null));
		// the one error: EgameStart's Start adds its static billing table's codes again on the reload (the first commit's lines)
		Assert.Equal(1, EngineHost.ErrorCount);
	}

	// The cloud document: save time, level, experience, digs, online id, then each saved object by name.
	static byte[] CloudSave(int level, params string[] keysAndValues)
	{
		MemoryStream data = new MemoryStream();
		using (BinaryWriter w = new BinaryWriter(data))
		{
			w.Write(1L);
			w.Write(level);
			w.Write(0);
			w.Write(0);
			w.Write(false);
			w.Write(0L);
			keysAndValues.ToList().ForEach(w.Write);
		}
		return data.ToArray();
	}

	// SaveManager's cloud rule: cloud data older than the local save is dropped; newer data, once the
	// player chooses it, replaces the save and scene 0 reloads into the restored game.
	[Fact]
	public void NewerCloudDataReplacesTheSaveAndReloadsSceneZeroOlderIsDropped()
	{
		StartGame();
		InGameSerializedObject.SaveObjects();
		SocialPlatform platform = OnlineFeatures.Instance.socialPlatform;
		platform.onLoadFromCloud("data.dat", CloudSave(0));
		EngineHost.Run(5);
		Assert.False(DialogGui.Instance.IsShowed);

		string level = GameSaver.SerializeObjectToString(new LevelManager.LevelData { level = 2, experience = 5 }, typeof(LevelManager.LevelData));
		platform.onLoadFromCloud("data.dat", CloudSave(2, "LevelManager", level));
		EngineHost.Run(5);
		Assert.True(DialogGui.Instance.IsShowed);
		UICamera.Click(DialogGui.Instance.rightButton);
		EngineHost.Run(60);

		Assert.Equal("GameScene", EngineHost.LoadedLevelName);
		Assert.Equal(2, LevelManager.Instance.CurrentLevel);
		Assert.Equal(5, LevelManager.Instance.experiences);
		// the one error: EgameStart's Start adds its static billing table's codes again on the reload (the first commit's lines)
		Assert.Equal(1, EngineHost.ErrorCount);
	}

	// SaveManager.Load: a document that doesn't parse gives the empty object and logs an error; an
	// empty one gives the empty object quietly.
	[Fact]
	public void CorruptSaveFallsBackToEmptyAndLogsEmptySaveQuietly()
	{
		PlayerPrefs.SetString("LevelManager", "<LevelData><level>x");
		PlayerPrefs.SetString("SpecialInvetory", "");
		StartGame();
		Assert.Equal(0, LevelManager.Instance.CurrentLevel);
		Assert.Equal(0, SpecialInvetory.Instance.DiamondsCount);
		Assert.Equal(1, EngineHost.ErrorCount);
	}

	// The cloud check objects sort newest first: by level, then experience, then digs.
	[Fact]
	public void CheckObjectsSortByLevelThenXpThenDigsNewestFirst()
	{
		Func<int, int, int, GameSaver.IcloudCheckObject> c = (l, x, d) => new GameSaver.IcloudCheckObject { level = l, xp = x, digCount = d };
		List<GameSaver.IcloudCheckObject> all = new List<GameSaver.IcloudCheckObject> { c(1, 9, 9), c(2, 0, 0), c(1, 9, 10), c(1, 10, 0) };
		all.Sort();
		Assert.Equal(new[] { "2 0 0", "1 10 0", "1 9 10", "1 9 9" }, all.Select(o => o.level + " " + o.xp + " " + o.digCount));
		Assert.Equal(-1, c(0, 0, 0).CompareTo("other"));
	}

	// LoadingScene restores the online id kept in its preload document before the game scene wakes.
	[Fact]
	public void LoadingSceneRestoresOnlineIdFromItsPreloadDocument()
	{
		GameSaver.SaveObject(LoadingScene.preloadNames[(int)LoadingScene.PreloadFile.DATAS], typeof(GameSaver.IcloudCheckObject),
			new GameSaver.IcloudCheckObject { setOnlineId = true, onlineId = 4242 });
		StartGame();
		Assert.True(OnlineFeatures.Instance.dataObject.isSet);
		Assert.Equal(4242, OnlineFeatures.Instance.dataObject.myId);
	}
}
