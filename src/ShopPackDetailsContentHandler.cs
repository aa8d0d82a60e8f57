/*
 * Gives the details view a copy of the button's pack content, or an empty list when there is no
 * button or description. Changing the returned list leaves the pack alone.
 */
using System.Collections.Generic;

public class ShopPackDetailsContentHandler : GuiContentHandler
{
	public ShopPackButton forButton;

	public override List<object> GetContentToBeDisplayed()
	{
		if (forButton == null || forButton.myDesc == null)
		{
			return new List<object>();
		}
		return new List<object>(forButton.myDesc.content);
	}
}
