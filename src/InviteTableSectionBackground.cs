/*
 * Pooled table item that sizes its background and collider from Tuple<float, float> content.
 * Value1 sets the background height plus 90, and Value2 sets the collider height and the size
 * reported to the table.
 */
using UnityEngine;

public class InviteTableSectionBackground : Gui, IGuiContainable
{
	private Tuple<float, float> myContent;
	
	public Transform background;
	public BoxCollider boxCollider;
	
	public object GetContent()
	{
		return myContent;
	}
	
	public void LoadFromContent(object content)
	{
		if (content is Tuple<float, float>)
		{
			myContent = content as Tuple<float, float>;
			
			Vector3 scale = background.localScale;
			scale.y = myContent.Value1 + 90;
			background.localScale = scale;
			
			scale = boxCollider.size;
			scale.y = myContent.Value2;
			boxCollider.size = scale;
			
			scale = background.localPosition;
			
			// Example: Value2 = 200 puts the background at y = -100 - 90 = -190.
			scale.y = (-myContent.Value2*0.5f) - 90;
			background.localPosition = scale;
		}
		
	}
	public void returnToPool()
	{
		MarkAsPoolFree();
	}
	
	public Vector2 getMySize()
	{
		Vector3 scale = Area.Size;
		if (myContent != null)
			scale.y = myContent.Value2;
		return scale;
	}
	
	public void setRolledUp() {}
}
