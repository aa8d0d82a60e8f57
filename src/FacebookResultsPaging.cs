/*
 * Paging links of a Facebook Graph list result (the friends list): the addresses of the next and
 * previous pages, empty when there are none.
 */
public class FacebookResultsPaging : FacebookBaseDTO
{
	public string next;

	public string previous;
}
