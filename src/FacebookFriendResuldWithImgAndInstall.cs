/*
 * A Facebook friend record with name, id, installed flag, clan-mate flag and nested picture data.
 * It can be filled from a Graph result or built directly by the four-argument constructor.
 * `userId` parses the string id on demand.
 */
using Prime31;
using System.Text;

public class FacebookFriendResuldWithImgAndInstall : FacebookBaseDTO{
	public string name;
	public string id;
	public bool installed;
	public mm picture;
    public class mm : FacebookBaseDTO {
        public ImgData data;
        public class ImgData : FacebookBaseDTO {
            public bool is_silhouette;
            public string url;
        }
    }
    private long numId = 0;
    private long hashID;
    public bool clanMate;

    public FacebookFriendResuldWithImgAndInstall() {

    }

    /// <summary>
    /// `toLDB` is stored as `clanMate`, and `installed` is always set true. With no photo given, a
    /// silhouette placeholder with an empty URL is built, so `imgURL` and `ToString` find
    /// `picture.data` set.
    /// </summary>
    public FacebookFriendResuldWithImgAndInstall(string mName, string mId, bool toLDB, mm profilePhoto = null) {
        clanMate = toLDB;
        name = mName;
        id = mId;
        this.installed = true;

        if (profilePhoto != null)
            this.picture = profilePhoto;
        else {
            this.picture = new mm();
            this.picture.data = new mm.ImgData();
            this.picture.data.is_silhouette = true;
            this.picture.data.url = string.Empty;
        }
    }

    public string imgURL { get { return this.picture.data.url; } }

    /// <summary>
    /// A successful parse is cached in `numId`, so "12345" is parsed once and then reused. A
    /// non-numeric id, or "0", returns 0 and is parsed again on every access.
    /// </summary>
    public long userId {
        get {
            if (numId == 0 && !long.TryParse(id, out numId)) {
                numId = 0;
            }
            return numId;
        }
    }

    public override string ToString(){
		StringBuilder sb = new StringBuilder();
		sb.AppendLine( "FacebookFriendResuldWithImgAndInstall:" );
		sb.AppendFormat( " name:\t{0}.\n", name);
		sb.AppendFormat( " id:\t{0}.\n", id);
		sb.AppendFormat( " url:\t{0}.\n", picture.data.url);
		sb.AppendFormat( " installed:\t{0}.\n",  installed);
		return sb.ToString();
    }
}
