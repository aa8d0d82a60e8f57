/*
 * Loads a picture from a URL or a local path into the UITexture, which is looked up on the object
 * when foto is unset. Each request first resets to defaultTexture and stops running downloads.
 * loadingPath names the request in flight, so a download that finishes after a newer request or
 * after setFree is dropped.
 */
using System.Collections;
using UnityEngine;

// setFree puts the default picture back, so a pooled row never shows an earlier player's photo.
public class FotoLoader : MonoBehaviour
{
	public UITexture foto;
	public Texture defaultTexture;

	private string loadingPath;

	private UITexture Foto
	{
		get
		{
			if (foto == null)
			{
				foto = GetComponent<UITexture>();
			}
			return foto;
		}
	}

	public void loadTextureFromPath(string path)
	{
		setFree();
		if (string.IsNullOrEmpty(path) || !gameObject.activeInHierarchy)
		{
			return;
		}
		loadingPath = path;
		StartCoroutine(load(path));
	}

	private IEnumerator load(string path)
	{
		WWW www = new WWW(path.Contains("://") ? path : "file://" + path);
		yield return www;
		if (loadingPath != path)
		{
			yield break;
		}
		loadingPath = null;
		if (string.IsNullOrEmpty(www.error) && Foto != null)
		{
			Foto.mainTexture = www.texture;
		}
	}

	public void setFree()
	{
		loadingPath = null;
		StopAllCoroutines();
		if (Foto != null)
		{
			Foto.mainTexture = defaultTexture;
		}
	}
}
