/*
 * One friend slot in the invite dialog: a name fills it with photo, name, white border and stored
 * id, while a null name shows a question mark with a yellow border.
 */
using UnityEngine;

public class InvitePlayerHolder : MonoBehaviour
{
	public GameObject questionmark;
	public UISprite border;
	public UILabel playerName;
	public FotoLoader foto;
	public long usedId;
	
	
	public void preset(string pName, string path, long uId)
	{
		if(pName != null)
		{
			usedId = uId;
			
			foto.gameObject.SetActive(true);
			questionmark.SetActive(false);
			border.color = Color.white;
			playerName.enabled = true;
			playerName.text = pName;
			
			foto.loadTextureFromPath(path);
		}
		else
		{
			foto.gameObject.SetActive(false);
			questionmark.SetActive(true);
			border.color = DialogGui.yellow;
			playerName.enabled = false;
		}
	}
	
	
}
