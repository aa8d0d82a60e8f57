/*
 * Clan search panel driven by the on-screen keyboard. searchText also serves as the placeholder:
 * lightGrey text with the localized "ClanName" hint means empty, and white means typed text.
 * Checks on color.r against 0.9 tell the two apart. Update copies keyboard text into the label and
 * starts ClanManager.trySearchClans on each change. searchLoaded searches again when a result
 * belongs to an older string, and refreshes the table. OnEnable adds the ClanManager subscriptions
 * and OnDisable removes them.
 */
using UnityEngine;

public class SearchClanPanel : MonoBehaviour
{
	public GameObject xButton;
	public GameObject xButtonHelper;
	public GameObject textBG;
	public UILabel searchText;
	TouchScreenKeyboard keyboard;
	public UITableWithPooledContent contentTable;
	public GameObject hideKeyboardHelper;
	
	public GameObject resetSearch;
	
	bool changed = false;
	
	public static Color lightGrey = new Color(0.65f, 0.65f, 0.65f);
	
	void Awake()
	{
		// Both close buttons only deactivate the panel, which runs OnDisable and closes the
		// keyboard.
		UIEventListener.Get (xButton).onClick += go => {
			gameObject.SetActive(false);
		};
		UIEventListener.Get(xButtonHelper).onClick += go => {
			gameObject.SetActive(false);
		};
		
		// Reset clears the keyboard text, restores the grey placeholder and empties the result
		// list before refreshing the table.
		UIEventListener.Get (resetSearch).onClick += go => 
		{
			if (keyboard != null)
			{
				keyboard.text = string.Empty;
			}
			
			searchText.text = Language.Get("ClanName");
			searchText.color = lightGrey;
			
			InGameSerializedSingleton<ClanManager>.Instance.clanInfoList.Clear();
			contentTable.UpdateContent();
		};
		
		UIEventListener.Get (hideKeyboardHelper).onClick += go => 
		{
			if (keyboard != null)
			{
				keyboard.active = false;
			}
		};
		
		UIEventListener.Get(textBG).onClick +=  textBGClicked ;
		
		searchText.text = Language.Get("ClanName");
		searchText.color = lightGrey;
	}
	
	void textBGClicked(GameObject go)
	{
		string startValue = string.Empty;
		// Only real text (white, r = 1) becomes the keyboard's starting value; the grey
		// placeholder at 0.65 does not.
		if (searchText.color.r > 0.9f)
			startValue = searchText.text;
		
		TouchScreenKeyboard.hideInput = true;
		
		if (keyboard != null)
		{
			// A null go forces the keyboard open again, while tapping the field with the keyboard
			// already open closes it.
			if (keyboard.active == false || go == null)
			{
				keyboard = TouchScreenKeyboard.Open(startValue, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
				
			}
			else
			{
				keyboard.active = false;
			}
		}
		else
		{
			keyboard = TouchScreenKeyboard.Open(startValue, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
		}
		
		if (keyboard.active)
		{
			// The placeholder is cleared and turned white once typing can start.
			if (searchText.color.r < 0.9f)
			{
				searchText.text = string.Empty;
				searchText.color = Color.white;
			}
		}
	}
	
	void OnEnable()
	{
		// Coming back with real text repeats the search so the results are fresh.
		if (searchText.text.Length == 0)
			searchText.color = lightGrey;
		else
		{
			if (searchText.color.r > 0.9f)
			{
				InGameSerializedSingleton<ClanManager>.Instance.trySearchClans(searchText.text);
			}
		}
		changed = false;
		InGameSerializedSingleton<ClanManager>.Instance.clanInfoListChanged += searchLoaded;
		InGameSerializedSingleton<ClanManager>.Instance.clanJoinFailedByClanMembers += clanJoinFailedByMember;
		contentTable.Show();
		
	}
	void OnDisable()
	{
		InGameSerializedSingleton<ClanManager>.Instance.clanInfoListChanged -= searchLoaded;
		InGameSerializedSingleton<ClanManager>.Instance.clanJoinFailedByClanMembers -= clanJoinFailedByMember;
		contentTable.Hide();
		if (keyboard != null)
		{
			keyboard.active = false;
			keyboard = null;
		}
	}
	
	void clanJoinFailedByMember()
	{
		if (searchText.text.Length > 0)
		{
			if (searchText.color.r > 0.9f)
			{
				InGameSerializedSingleton<ClanManager>.Instance.trySearchClans(searchText.text);
			}
		}
	}
	void searchLoaded(string forString, bool ok)
	{
		// The result is for an older string, so a search for the current text is started.
		if (forString != searchText.text)
		{
			if (searchText.color.r > 0.9f)
			{
				InGameSerializedSingleton<ClanManager>.Instance.trySearchClans(searchText.text);
			}
		}
		if (ok && contentTable.needUpdate)
			contentTable.UpdateContent();
	}
	
	void Update()
	{
		if (keyboard != null)
		{
			// The helper is shown only while the keyboard is open, so tapping it closes the
			// keyboard.
			hideKeyboardHelper.SetActive(keyboard.active);
		}
		else
		{
			hideKeyboardHelper.SetActive(false);
		}
		
		if (keyboard != null && keyboard.active)
		{
			
			string val = keyboard.text;
			
			// Searching only when the text differs avoids a new request every frame.
			if (val != searchText.text)
			{
				searchText.text = val;
				searchText.color = Color.white;
				changed = true;
				InGameSerializedSingleton<ClanManager>.Instance.trySearchClans(searchText.text);
			}
		}
	}
}
