/*
 * Asset describing how to load a texture: its mipmap, filter and format settings plus its full-
 * and half-resolution names.
 */
using UnityEngine;

public class TextureLoadData : ScriptableObject
{
	public bool mipmap;

	public FilterMode filterMode;

	public TextureFormat format;

	public string fullTextureName;

	public string halfTextureName;

	public bool fullFromResources = true;
}
