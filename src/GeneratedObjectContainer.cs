/// <summary>
/// Something that holds generated objects (the generator, or a composed object such as
/// NoGridContainer) and is told when one of them is freed.
/// </summary>
public interface GeneratedObjectContainer
{
	void freeChild(GeneratedObject obj);
}
