public class FacebookResultsPaging : FacebookBaseDTO
{
	public string next;

	public string previous;
}
