/*
 * Starts preloading the check data, then waits each frame until all downloads are done. It then
 * disables itself so the rest runs once, restores the online id when the loaded data asks for it,
 * and loads the game scene.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour
{
	public enum PreloadFile
	{
		DATAS
	}

	public static string[] preloadNames = new string[] { "checkData" };

	public static string gameSceneName = "GameScene";

	private void Start()
	{
		GameSaver.preload(preloadNames);
	}

	private void Update()
	{
		if (!GameSaver.allDownloaded)
		{
			return;
		}
		base.enabled = false;
		// PreloadFile.DATAS is 0, the index of checkData in preloadNames.
		GameSaver.IcloudCheckObject saved = GameSaver.LoadObject(preloadNames[(int)PreloadFile.DATAS], typeof(GameSaver.IcloudCheckObject)) as GameSaver.IcloudCheckObject;
		if (saved != null && saved.setOnlineId)
		{
			GameSaver.SetOnlineId(saved.onlineId);
		}
		Application.LoadLevel(gameSceneName);
	}
}
