/// <summary>
/// Shows one cloud sprite chosen by a content string and ignores any other content. Loading sets
/// the sprite name, a depth equal to the name's length and a pixel-perfect size, and clears the
/// rolled-up flag. getMySize returns zero for a non-prefab until setRolledUp runs; otherwise it
/// returns the sprite scale's x, and its y minus 50.
/// </summary>
public class CloudLoader : Gui, IGuiContainable
{
	private string mySpriteName;

	public UISprite mySprite;

	private bool roll;

	public object GetContent()
	{
		return mySpriteName;
	}

	public void LoadFromContent(object content)
	{
		if (content is string)
		{
			mySpriteName = (content as string);
			mySprite.enabled = false;
			mySprite.spriteName = mySpriteName;
			mySprite.depth = mySpriteName.Length;
			mySprite.MakePixelPerfect();
			mySprite.enabled = true;
			roll = false;
		}
	}

	public void returnToPool()
	{
		MarkAsPoolFree();
	}

	public UnityEngine.Vector2 getMySize()
	{
		if (!IsPrefab && !roll)
		{
			return UnityEngine.Vector2.zero;
		}
		return new UnityEngine.Vector2(mySprite.cachedTransform.localScale.x, mySprite.cachedTransform.localScale.y - 50f);
	}

	public void setRolledUp()
	{
		mySprite.MakePixelPerfect();
		roll = true;
	}

	public override void UpdateContent()
	{
		base.UpdateContent();
	}
}
