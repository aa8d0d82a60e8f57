/// <summary>
/// Sizes and creates cloud items through one shared CloudLoader. Measuring an item first loads it
/// into that loader, and instances come from its pool. Strings under 15 characters get bigOffset
/// instead of the base offset.
/// </summary>
public class CloudInstantier : GuiInstantier
{
	public CloudLoader contentToShow;

	public UnityEngine.Vector3 bigOffset = new UnityEngine.Vector3(70f, 0f, 0f);

	public override UnityEngine.Vector2 getDimsForItem(object item)
	{
		contentToShow.LoadFromContent(item);
		return contentToShow.getMySize();
	}

	protected override IGuiContainable CreateContainableInstance()
	{
		return contentToShow.PoolInstantiate() as IGuiContainable;
	}

	public override UnityEngine.Vector3 getOffset(object item)
	{
		if (item is string)
		{
			string text = item as string;
			if (text.Length < 15)
			{
				return bigOffset;
			}
		}
		return base.getOffset(item);
	}
}
