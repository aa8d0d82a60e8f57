/*
 * Runs a popup for typing a clan name and a player name, used both to create a clan and to join
 * one. showForCreate or showForJOIN lays the popup out and fills the labels. A tap on a name
 * background opens the touch keyboard, and Update copies the keyboard text each frame into the
 * label chosen by lastChange, cut to that field's limit. Each label shows a localized hint in
 * lightGrey until real text is entered, and the code tells a hint from an entry by the red channel
 * of the label colour, since entries are black. The create button checks those flags and colours
 * before asking ClanManager to create or join.
 */
using UnityEngine;

public class ClanNameInserter : FunSingleton<ClanNameInserter>
{
    /// <summary>
    /// Hint colour; its red of 0.6 is what the 0.1 and 0.2 checks below treat as not yet typed.
    /// </summary>
    public static Color lightGrey = new Color(0.6f, 0.6f, 0.6f);

    /// <summary>
    /// Background scale for create mode, which shows both name rows; smallBgSize is used for join
    /// mode, which hides the clan row.
    /// </summary>
    static Vector3 bigBgSize = new Vector3(1100, 1204, 1);
	static Vector3 smallBgSize = new Vector3(1100, 965, 1);
	
	/// <summary>
	/// The button sits lower when both rows are shown (downButtonPos) and higher in join mode
	/// (topButtonPos).
	/// </summary>
	static Vector3 downButtonPos = new Vector3(0, -645, 0);
	static Vector3 topButtonPos = new Vector3(0, -365, 0);
	
	/// <summary>
	/// Position of the player-name row in create mode; in join mode the row takes the clan row's
	/// place instead.
	/// </summary>
	static Vector3 downNamePos = new Vector3(0, -300, 0);
	
	/// <summary>
	/// Registers this component as the shared instance when none is set yet; ClanScreen.Show calls
	/// it before showing anything.
	/// </summary>
	public void preset()
	{
		if(m_Instance == null)
		{
			m_Instance = this;
		}
	}
	
    protected override void Awake()
    {
		base.Awake();
        // Fills the counters with the limits, 15 for the clan name and 20 for the player name.
        maxCharsClan.text = string.Format(Language.Get("max_chars"), CLAN_MAX_NAME);
        maxCharsPlayer.text = string.Format(Language.Get("max_chars"), PLAYER_MAX_NAME);

        // Closes the keyboard, then validates. A field counts as filled only if its changed flag
        // is set, its text is non-empty and its colour is black (red below 0.2). The popup is
        // hidden only when ClanManager accepts the request.
        UIEventListener.Get(createButton).onClick += delegate(GameObject o)
        {
            if (keyboard != null)
                keyboard.active = false;

            // Create mode needs both names; join mode needs only the player name.
            if (creating)
            {
                if (changedClanName && changedYourName && clanName.text.Length > 0)
                {
                    if (clanName.color.r < 0.2f)
                    {
                        if (yourName.text.Length > 0)
                        {
                            if (yourName.color.r < 0.2f)
                            {
                                if (InGameSerializedSingleton<ClanManager>.Instance.tryCreateClan(clanName.text, yourName.text))
                                    gameObject.SetActive(false);
                            }
                            else
                                DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_your_name"), Language.Get("OK"), false);
                        }
                        else
                            DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_your_name"), Language.Get("OK"), false);
                    }
                    else
                        DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_clan_name"), Language.Get("OK"), false);
                }
                else if (changedClanName && clanName.text.Length > 0)
                {
                    // Reached when only the clan name was typed: a black clan name means the
                    // player name is the part still missing, so that message is shown.
                    if (clanName.color.r < 0.2f)
                        DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_your_name"), Language.Get("OK"), false);
                    else
                        DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_clan_name"), Language.Get("OK"), false);
                }
                else
                    DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_clan_name"), Language.Get("OK"), false);
            }
            else
            {
                if (changedYourName && yourName.text.Length > 0)
                {
                    if (yourName.color.r < 0.2f)
                    {
                        // The entered name replaces the tuple's second value before it goes to
                        // tryJoinClan.
                        joinClanData.Value2 = yourName.text;
                        if (InGameSerializedSingleton<ClanManager>.Instance.tryJoinClan(joinClanData))
                            gameObject.SetActive(false);
                    }
                    else
                        DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_your_name"), Language.Get("OK"), false);
                }
                else
                    DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, Language.Get("no_your_name"), Language.Get("OK"), false);
            }
        };

        UIEventListener.Get(clanNameBG).onClick += clanNameClicked;
        UIEventListener.Get(yourNameBG).onClick += yourNameClicked;

        UIEventListener.Get(createClanX).onClick += closeDialog; 
        UIEventListener.Get(createClanXHelper).onClick += closeDialog; 
    }

    /// <summary>
    /// Clearing keyboard here makes the next tap on a name open a new keyboard rather than reuse
    /// this one.
    /// </summary>
    void closeDialog(GameObject go)
    {
        if (keyboard != null)
        {
            keyboard.active = false;
            keyboard = null;
        }
        gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Join layout: hides the clan-name row and moves the player-name row into its place. The name
	/// is prefilled from the tuple's second value. If that is empty, it takes the first word of the
	/// online name, cut at the first space when that space is not at index 0; for example Digger
	/// One gives Digger.
	/// </summary>
	public void showForJOIN(Tuple<long, string> clanData)
	{
		joinClanData = clanData;
		
		bgTransform.localScale = smallBgSize;
		clanNameFullObject.gameObject.SetActive(false);
	    yournameFullObject.localPosition = clanNameFullObject.localPosition;
		
		buttonTransforn.localPosition = topButtonPos;
		
		creating = false;
		
        buttonName.text = "JOIN";
        title.text = "JOIN_CLAN";

        gameObject.SetActive(true);
        string tempHelper;

        if (string.IsNullOrEmpty(joinClanData.Value2))
        {
            tempHelper = InGameSerializedSingleton<OnlineFeatures>.Instance.myName;
            int ind = tempHelper.IndexOf(" ");
            if (ind > 0)
                tempHelper = tempHelper.Substring(0, ind);
        }
        else
            tempHelper = joinClanData.Value2;

        // A non-empty prefill counts as entered text, so it is black and the changed flag is set;
        // otherwise the hint is shown.
        if (tempHelper != null && tempHelper.Length > 0)
        {
            yourName.text = tempHelper;
            yourName.color = Color.black;
            changedYourName = true;
        }
        else
        {
            yourName.text = Language.Get("YourName");
            yourName.color = lightGrey;
            changedYourName = false;
        }

        // No field is being edited, so Update copies no keyboard text until a name is tapped.
        // Counters turn red once a label reaches its limit.
        lastChange = 0;
        maxCharsPlayer.color = yourName.text.Length >= PLAYER_MAX_NAME ? Color.red : Color.black;
        maxCharsClan.color = clanName.text.Length >= CLAN_MAX_NAME ? Color.red : Color.black;
	}
	
	
	/// <summary>
	/// Create layout: shows both rows and resets the clan name to its hint with the changed flag
	/// cleared. It prefills the player name from the first word of the online name, as showForJOIN
	/// does.
	/// </summary>
	public void showForCreate()
	{
		bgTransform.localScale = bigBgSize;
		clanNameFullObject.gameObject.SetActive(true);
	    yournameFullObject.localPosition = downNamePos;
		
		buttonTransforn.localPosition = downButtonPos;
		
		creating = true;
		
        buttonName.text = "create";
        title.text = "Create_clan";

        gameObject.SetActive(true);

		changedClanName = false;

        clanName.text = Language.Get("ClanName");
        clanName.color = lightGrey;

        string tempHelper = InGameSerializedSingleton<OnlineFeatures>.Instance.myName;
        int ind = tempHelper.IndexOf(" ");
        if (ind > 0)
            tempHelper = tempHelper.Substring(0, ind);

        if (tempHelper != null && tempHelper.Length > 0)
        {
            yourName.text = tempHelper;
            yourName.color = Color.black;
			changedYourName = true;
        }
        else
        {
            yourName.text = Language.Get("YourName");
            yourName.color = lightGrey;
            changedYourName = false;
        }

        lastChange = 0;
        maxCharsPlayer.color = yourName.text.Length >= PLAYER_MAX_NAME ? Color.red : Color.black;
        maxCharsClan.color = clanName.text.Length >= CLAN_MAX_NAME ? Color.red : Color.black;
	}
	
	public UILabel clanName;
	public UILabel yourName;
	
	public UILabel maxCharsClan;
	public UILabel maxCharsPlayer;
	/// <summary>
	/// Set once a label holds entered text rather than its hint; Update sets them and the show
	/// methods reset them.
	/// </summary>
	bool changedClanName = false;
	bool changedYourName = false;

    public GameObject createButton;
	
	public GameObject clanNameBG;
	public GameObject yourNameBG;

    /// <summary>
    /// Chooses what the create button does: true creates a clan, false joins the clan in
    /// joinClanData.
    /// </summary>
    bool creating = true;
	
	public UILabel title;
	public UILabel buttonName;
	public Transform clanNameFullObject;
	public Transform yournameFullObject;
	public Transform buttonTransforn;
	public Transform bgTransform;

    /// <summary>
    /// Keyboard shared by both name fields; which label it feeds is kept in lastChange.
    /// </summary>
    TouchScreenKeyboard keyboard = null;

    /// <summary>
    /// Opens the keyboard for the clan name, after empty labels get their hints back. A new
    /// keyboard opens when none exists, when the current one is closed, when go is null, or when it
    /// was last feeding the player name. A keyboard that already existed starts from the clan text
    /// only if that text was entered and is black; with no keyboard, the changed flag alone
    /// decides.
    /// </summary>
    public void clanNameClicked(GameObject go)
    {
        if (yourName.text.Length == 0)
        {
            yourName.text = Language.Get("YourName");
            yourName.color = lightGrey;
        }

        if (clanName.text.Length == 0)
        {
            clanName.text = Language.Get("ClanName");
            clanName.color = lightGrey;
        }

        // Hides the platform's own input line above the keyboard, since the label shows the text.
        TouchScreenKeyboard.hideInput = true;

		bool wasOpen = false;
        if (keyboard != null)
        {
            if ((!keyboard.active) || go == null || lastChange == CHANGING_YOU)
            {
				wasOpen = true;
                keyboard = TouchScreenKeyboard.Open(changedClanName && clanName.color.r < 0.1f ? clanName.text : string.Empty, TouchScreenKeyboardType.Default);
            }
        }
        else
        {
			wasOpen = true;
            keyboard = TouchScreenKeyboard.Open(changedClanName ? clanName.text : string.Empty, TouchScreenKeyboardType.Default);
        }

        // A label still showing its hint is cleared to empty black text so the hint is not edited.
        if (wasOpen)
        {
            if (clanName.color.r > 0.1f)
            {
                clanName.text = string.Empty;
                clanName.color = Color.black;
            }
        }
        
        // A tap while this field's keyboard is already open sets lastChange to 0, so Update stops
        // copying text into either label.
        if (wasOpen)
        {
            lastChange = CHANGING_CLAN;
        }
        else
        {
            lastChange = 0;
        }
    }

    /// <summary>
    /// Mirror of clanNameClicked for the player name; it reopens the keyboard when the keyboard was
    /// last feeding the clan name.
    /// </summary>
    public void yourNameClicked(GameObject go)
    {
        if (yourName.text.Length == 0)
        {
            yourName.text = Language.Get("YourName");
            yourName.color = lightGrey;
        }

        if (clanName.text.Length == 0)
        {
            clanName.text = Language.Get("ClanName");
            clanName.color = lightGrey;
        }

        TouchScreenKeyboard.hideInput = true;

		bool wasOpen = false;
        if (keyboard != null)
        {
            if ((!keyboard.active) || go == null || lastChange == CHANGING_CLAN)
            {
				wasOpen = true;
                keyboard = TouchScreenKeyboard.Open(changedYourName && yourName.color.r < 0.1f ? yourName.text : string.Empty, TouchScreenKeyboardType.Default);
            }
        }
        else
        {
			wasOpen = true;
            keyboard = TouchScreenKeyboard.Open(changedYourName ? yourName.text : string.Empty, TouchScreenKeyboardType.Default);
        }
        
	    if (wasOpen)
        {
            if (yourName.color.r > 0.1f)
            {
                yourName.text = string.Empty;
                yourName.color = Color.black;
            }
        }
        
        if (wasOpen)
        {
            lastChange = CHANGING_YOU;
        }
        else
        {
            lastChange = 0;
        }
    }

    /// <summary>
    /// Values of lastChange; 0 means no field is being edited.
    /// </summary>
    const int CHANGING_YOU = 2;
    const int CHANGING_CLAN = 1;

    const int PLAYER_MAX_NAME = 20;
    const int CLAN_MAX_NAME = 15;

    int lastChange = 0;

    /// <summary>
    /// Label for the field in lastChange; any other value logs an error and gives null.
    /// </summary>
    UILabel changingLine
    {
        get
        {
            if (lastChange == CHANGING_YOU)
                return yourName;
            else if (lastChange == CHANGING_CLAN)
                return clanName;
            else
            {
                Debug.LogError("WROG LABEL SELECTED!!!");
                return null;
            }
        }
    }
 
    /// <summary>
    /// Runs only while a field is being edited. While the keyboard is open, its text is cut to the
    /// field's limit and copied over when it differs; 18 typed characters in the clan field leave
    /// the first 15 in the label. Once the keyboard is closed or gone, empty labels get their hints
    /// back and editing ends.
    /// </summary>
    void Update()
    {
        if (lastChange > 0)
        {
            if (keyboard != null && keyboard.active)
            {
                string kBoardText = keyboard.text;
                int maxChars = lastChange == CHANGING_YOU ? PLAYER_MAX_NAME : CLAN_MAX_NAME;

                if (kBoardText.Length > maxChars)
                    kBoardText = kBoardText.Substring(0, maxChars);

                // Copying only on change means the changed flag is set only once the text actually
                // differs from the label.
                if (kBoardText != changingLine.text)
                {
                    var tobeChanged = changingLine;
                    
                    if(tobeChanged != null)
                    {
                        tobeChanged.text = kBoardText;
                        tobeChanged.color = Color.black;
                    }

                    if(lastChange == CHANGING_YOU)
                    {
                        changedYourName = true;
                    }
                    else if(lastChange == CHANGING_CLAN)
                    {
                        changedClanName = true;
                    }
                }
            }
            else
            {
                if (yourName.text.Length == 0)
                {
                    yourName.text = Language.Get("YourName");
                    yourName.color = lightGrey;
                }

                if (clanName.text.Length == 0)
                {
                    clanName.text = Language.Get("ClanName");
                    clanName.color = lightGrey;
                }
                lastChange = 0;
            }

            // Red marks a label that has reached its limit.
            maxCharsPlayer.color = yourName.text.Length >= PLAYER_MAX_NAME ? Color.red : Color.black;
            maxCharsClan.color = clanName.text.Length >= CLAN_MAX_NAME ? Color.red : Color.black;
        }
    }

    public GameObject createClanX;
    public GameObject createClanXHelper;

    /// <summary>
    /// Clan data from showForJOIN; its second value holds the name sent with the join request.
    /// </summary>
    Tuple<long, string> joinClanData;
}
