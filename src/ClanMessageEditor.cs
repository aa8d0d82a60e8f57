/*
 * Edits the clan message with the touch keyboard and caps it at maxMessageChars. Awake binds the
 * hide, text-tap and send buttons. Each frame, Update copies the keyboard text into the label and
 * refreshes the remaining-characters counter. Sending calls ClanManager only when the text differs
 * from the saved message. A successful reply hides the panel and refreshes the clan screen.
 */
using UnityEngine;

public class ClanMessageEditor : MonoBehaviour
{
    public const int maxMessageChars = 150;
    public UILabel text;
    public UILabel charsLeft;
    public GameObject[] hideButtons;
    public ClanInScreen clanInScreen;
    public GameObject textCollider;
    public GameObject textSend;

    TouchScreenKeyboard keyboard;

    public static Color nearGray = new Color(0.43137255f, 0.44705883f, 0.47058824f);

    void Awake()
    {
        for (int i = 0; i < hideButtons.Length; ++i)
        {
            UIEventListener.Get(hideButtons[i]).onClick += hide;
        }

        UIEventListener.Get(textCollider).onClick += textClicked;
        UIEventListener.Get(textSend).onClick += changeMessage;
    }

    void changeMessage(GameObject go)
    {
        if (text.text.Length > maxMessageChars)
        {
            DialogGui.Instance.showTextAndOneButtons(Language.Get("OOPS"), false, string.Format(Language.Get("clan_message_long"), maxMessageChars),
            Language.Get("OK"), true, null);
            return;
        }

        // Unchanged text sends nothing, and the panel then stays open, because hide runs only
        // after a successful reply.
        if (text.text != ClanManager.Instance.savedData.message)
        {
            ClanManager.Instance.changeClanMessage(text.text, changeCallback);
        }
    }

    void changeCallback(bool succes)
    {
        if (succes)
        {
            hide(null);
        }
    }

    void hide(GameObject go)
    {
        if (keyboard != null)
        {
            keyboard.active = false;
            keyboard = null;
        }
        gameObject.SetActive(false);
        clanInScreen.UpdateContent();
    }

    public void show()
    {
        text.text = ClanManager.Instance.savedData.message;
        text.color = SearchClanPanel.lightGrey; 
        gameObject.SetActive(true);
    }

    void textClicked(GameObject go)
    {
        if (text.text.Length == 0)
        {
            text.text = Language.Get("clan_description_default");
            text.color = SearchClanPanel.lightGrey; 
        }
        TouchScreenKeyboard.hideInput = true;
        bool openNew = false;
        if (keyboard != null)
        {
            // An existing keyboard is replaced only when it is inactive or when the call comes
            // with no GameObject.
            openNew = !(keyboard.active) || go == null;
            if (openNew)
            {
		        // The keyboard starts with the label text only when its red channel exceeds 0.8,
		        // as with the white that Update sets after typing; other colours start it empty.
		        keyboard = TouchScreenKeyboard.Open((text.color.r > 0.8f) ? text.text : string.Empty,
		        TouchScreenKeyboardType.Default,
		        true,//autocorrection
                true,//multiline
                false,//secure
                false,//alert
                string.Empty);
                openNew = true;
            }
        }
        else
        {
            keyboard = TouchScreenKeyboard.Open((text.color.r > 0.8f) ? text.text : string.Empty,
            TouchScreenKeyboardType.Default,
            true,//autocorrection
            true,//multiline
            false,//secure
            false,//alert
            string.Empty);
            openNew = true;
        }
    }
    void Update()
    {
        if (keyboard != null && keyboard.active)
        {
            string current = keyboard.text;
            // Keyboard input longer than maxMessageChars is cut to its first 150 characters before
            // it reaches the label.
            if (current.Length > maxMessageChars)
                current = current.Substring(0, maxMessageChars);

            if (current != text.text)
            {
                text.text = current;
                text.color = Color.white;
            }
        }

        // With 140 characters the counter shows 10 left in nearGray; at 150 it shows 0 in red.
        charsLeft.color = text.text.Length >= maxMessageChars ? DialogGui.red : nearGray;
        charsLeft.text = string.Format(Language.Get("char_left"), maxMessageChars - text.text.Length);
    }
}
