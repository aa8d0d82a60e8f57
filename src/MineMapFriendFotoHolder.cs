/*
 * Pooled friend photo on a mine node: setForPlayer loads the picture from the friend's path, and
 * FreeResources calls setFree on the loader.
 */
using UnityEngine;

public class MineMapFriendFotoHolder : PoolableObject 
{
	public FotoLoader foto;
	
	public override void FreeResources ()
	{
		base.FreeResources ();
		foto.setFree();
	}
	
	public void setForPlayer(MineManager.FriendsMineData data)
	{
		foto.loadTextureFromPath(data.fotoPath);
	}
}
