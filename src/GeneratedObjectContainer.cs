/// <summary>
/// Owner that GeneratedObject.FreeResources calls instead of the Generator.
/// </summary>
public interface GeneratedObjectContainer
{
	void freeChild(GeneratedObject obj);
}
