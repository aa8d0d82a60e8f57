/*
 * Base of the Facebook Graph result objects (me, friends, pictures) that FacebookHolder fills from
 * decoded Graph answers.
 */
public class FacebookBaseDTO
{
}
