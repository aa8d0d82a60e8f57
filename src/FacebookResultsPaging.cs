/// <summary>
/// Subclass of FacebookBaseDTO that adds no members of its own.
/// </summary>
public class FacebookResultsPaging : FacebookBaseDTO
{
}
