/// <summary>
/// Empty base type with no members of its own.
/// </summary>
public class FacebookBaseDTO
{
}
