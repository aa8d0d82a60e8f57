/*
 * The current user's id, name and picture, with the same on-demand numeric id parsing as the
 * friend record.
 */
using Prime31;
using System.Text;

public class FacebookMeResultWithImg : FacebookBaseDTO{

	public string id;
	public string name;
	public mm picture;
    public class mm {
        public ImgData data;
        public class ImgData {
            public string url;
            public bool is_silhouette;
        }
    }

    private long numId = 0;

    /// <summary>
    /// This getter, and `ToString` through it, needs both `picture` and `picture.data` to be set.
    /// </summary>
    public string imgURL {
        get { return this.picture.data.url; }
    }

    /// <summary>
    /// A parsed id is cached. A non-numeric id gives 0 and is parsed again on each access.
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
		sb.AppendLine( "FacebookMeResultWithImg:" );
		sb.AppendFormat( " name:\t{0}.\n", name);
		sb.AppendFormat( " id:\t{0}.\n", id);
		sb.AppendFormat( " url:\t{0}.\n", imgURL);
		return sb.ToString();
	}
}
