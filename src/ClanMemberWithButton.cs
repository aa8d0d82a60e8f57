/*
 * Displays one clan member row with a photo, a name and an action button. The button's label,
 * visibility and click handler depend on the preset type and the member's dumpState. preset binds
 * one of several callbacks that send the member's id to ClanManager or a dialog. Asynchronous
 * replies are applied only while the row still shows the same member. FreeResources clears the
 * data, the photo and the click handlers before the pooled row is reused.
 */
using UnityEngine;
using System;

public class ClanMemberWithButton : Gui, IGuiContainable 
{
    public UILabel playerName;
    public GameObject button;
    public GameObject xButton;
    public GameObject asked;
    public FotoLoader foto;
    private ClanManager.ClanMember myData;
    public UILabel buttonText;
    public UILabel noButtonText;
    public ByTextSizeChanger buttonBg;
    public BoxCollider buttonCollider;

    public Transform[] bgTrans;
    /// <summary>
    /// Holds the type passed to the last preset call; the invite callbacks read it after their
    /// asynchronous reply to decide whether to change the button.
    /// </summary>
    int presetType = -1;

    /// <summary>
    /// preset adds handlers with +=, so clearing onClick here keeps handlers from an earlier preset
    /// from piling up on the same buttons.
    /// </summary>
    public override void FreeResources()
    {
        base.FreeResources();
        foto.setFree();
        foto.gameObject.SetActive(false);
        myData = null;
        UIEventListener.Get(button).onClick = null;
        UIEventListener.Get(xButton).onClick = null;
    }

    void joinButtonCallback(GameObject go)
    {
        if (ClanManager.Instance.inClan)
        {
            // The join dialog gets the target clan id, plus the current saved name when the player
            // already belongs to a clan or an empty name when not.
            ClanNameInserter.Instance.showForJOIN(new Tuple<long, string>
                                                    (myData.klanId, ClanManager.Instance.savedData.myName));
        }
        else
        {
            ClanNameInserter.Instance.showForJOIN(new Tuple<long, string>
                                                    (myData.klanId, string.Empty));
        }
    }

    void joinXCallback(GameObject go)
    {
        ClanManager.Instance.denyInvitation(myData.id);
    }

    void buttonCallback(GameObject go)
    {
        ClanManager.Instance.askForInvitation(myData.id, askedCb);
    }

    private void askedCb(bool result,long askedId)
    {
        // The row may have been freed or re-preset for another member while the request was
        // pending, so the reply is applied only when the ids still match.
        if (myData != null && myData.id == askedId)
        {
            if (result)
            {
                myData.dumpState = 0;
                button.SetActive(myData.dumpState != 0);
                asked.SetActive(myData.dumpState == 0);
            }
            else
            {
                DialogGui.Instance.showTextAndOneButtons(Language.Get("ERROR"), false, Language.Get("ASK_FAILED"), Language.Get("OK"), false, null);
            }
        }
    }

    public void preset(ClanManager.ClanMember memberData, int type, int totalMembers=-1)
    {
        if (memberData == null)
            return;

        presetType = type;

        foto.gameObject.SetActive(true);
        myData = memberData;
        playerName.text = myData.getName;

        string fotoUrl;
        OnlineFeatures.Instance.getFotoPath(memberData.fbId, memberData.GetSocialPlatformId(), out fotoUrl);
        foto.loadTextureFromPath(fotoUrl);

        buttonBg.gameObject.SetActive(true);
        buttonCollider.enabled = true;
        buttonText.color = Color.black;
        // Any dumpState of 900 or more forces the button-less layout (type 20), whatever type was
        // passed; type 1 is treated exactly like type 0.
        if (memberData.dumpState >= 900)
            type = 20;

        if (type == 1)
            type = 0;

        float relativeX = 1145;
        if (type == 20)
        {
            button.SetActive(false);
            asked.SetActive(false);
            xButton.SetActive(false);
            relativeX = 1025;
        }
        else
        {
            if (type == 0 || type == 3 || type==4)
            {
                // With type 3, dumpState 0 shows both the remind button and the invited label, a
                // negative state shows only the invite button, and a positive state shows neither.
                // The other types show the button for any nonzero state.
                if(type==3)
                    button.SetActive(myData.dumpState < 1);
                else
                    button.SetActive(myData.dumpState != 0);

                asked.SetActive(myData.dumpState == 0);
                xButton.SetActive(false);

                if (type == 0)
                {
                    buttonText.text = "AKS_INVITE";
                    noButtonText.text = "ASKED";
                    UIEventListener.Get(button).onClick += buttonCallback;
                }
                else if(type==3)
                {
                    if (myData.dumpState == 0)
                    { buttonText.text = "remind"; }
                    else
                    { buttonText.text = "INVITE"; }
                    noButtonText.text = "INVITED";
                    UIEventListener.Get(button).onClick += inviteButtonCallback;
                }
                else if(type==4)
                {
                    buttonText.text = "GIFT";
                    UIEventListener.Get(button).onClick += giftButtonCallback;
                }

                buttonBg.addedSize.x = 50f;
            }
            else if (type == 10 || type == 2)
            {
                button.SetActive(true);
                asked.SetActive(false);
                xButton.SetActive(true);

                if (type == 10)
                {
                    // At 60 or more members the label turns grey, the background and collider are
                    // disabled and no join handler is bound, but the decline button stays active.
                    if (totalMembers >= 60)
                    {
                        buttonText.color = ClanNameInserter.lightGrey;
                        buttonText.text = "clan_full_button";
                        buttonBg.gameObject.SetActive(false);
                        buttonCollider.enabled = false;
                    }
                    else
                    {
                        buttonText.text = "JOIN";
                        UIEventListener.Get(button).onClick += joinButtonCallback;
                    }
                    
                    UIEventListener.Get(xButton).onClick += joinXCallback;
                }
                else if (type == 2)
                {
                    buttonText.text = "INVITE";
                    UIEventListener.Get(button).onClick += inviteButtonCallback;
                    UIEventListener.Get(xButton).onClick += inviteXCallback;
                }

                buttonBg.addedSize.x = 100f;
            }

            // The x scale that results after Start drives the layout: a scale of 200 puts the
            // button at 550 - 100 = 450, gives a collider 220 wide and puts the decline button at
            // 440 - 200 = 240. A disabled collider takes 30 off before and 50 more after.
            buttonBg.Start();
            Vector3 scl = buttonBg.transform.localScale;
            if (!buttonCollider.enabled)
            {
                scl.x -= 30f;
            }

            Vector3 pos = button.transform.localPosition;
            pos.x = 550f - scl.x*0.5f;
            button.transform.localPosition = pos;
            
            pos = buttonCollider.size;
            pos.x = scl.x + 20f;
            buttonCollider.size = pos;

            if (!buttonCollider.enabled)
            {
                scl.x -= 50f;
            }

            pos = xButton.transform.localPosition;
            pos.x = 440f - scl.x;
            xButton.transform.localPosition = pos;
        }

        for (int i = 0; i < bgTrans.Length; ++i)
        {
            Vector3 s = bgTrans[i].localScale;
            s.x = relativeX;
            bgTrans[i].localScale = s;
        }
    }

    void giftButtonCallback(GameObject go)
    {
        BigDialog.instance.friendsForGiftSelected(myData.id);
    }

    void inviteButtonCallback(GameObject go)
    {
        // dumpState 0 means an invitation is pending, so a reminder is sent; any other state sends
        // a new invitation. Only type 3 rows change their visuals on success.
        if (myData.dumpState == 0)
        {
            ClanManager.Instance.remindClanInvitation(myData.id,(b)=>
            {
                if(b && presetType==3)
                {
                    button.SetActive(false);
                }
            });
        }
        else
        {
            ClanManager.Instance.inviteFriendToClan(myData.id,(b)=>
            {
                if(b && presetType==3)
                {
                    button.SetActive(false);
                    asked.SetActive(true);
                }
            });
        }
    }

    void inviteXCallback(GameObject go)
    {
        ClanManager.Instance.denyAskForInvitation(myData.id);
    }

    public object GetContent()
    {
        return myData;
    }

    public void LoadFromContent(object content)
    {
    }

    public void returnToPool()
    {
        MarkAsPoolFree();
    }

    public Vector2 getMySize()
    {
        return Area.Size;
    }

    public void setRolledUp()
    {
    }
}
