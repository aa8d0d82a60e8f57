using UnityEngine;

public static class ResourcesPreparer
{
	// Set by whoever knows the device: the HD textures are downloaded only when it is true.
	public static bool canHD = false;

	public static string cachedFolderPath
	{
		get
		{
			string path = Application.persistentDataPath + "/Cache/";
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			return path;
		}
	}
}
