/*
 * A pooled table-cell button that stores an integer as its content and raises onButtonClick when
 * clicked.
 */
using UnityEngine;


public class TableItemButton : Gui, IGuiContainable
{

    public System.Action onButtonClick;

    private int myNum;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(this.gameObject).onClick += delegate(GameObject go)
        {
            if (this.onButtonClick != null)
                onButtonClick();
        };
    }

    public object GetContent()
    {
        return this.myNum;
    }

    public void LoadFromContent(object content)
    {
        if (content is int)
        {
            this.myNum = (int)content;
        }
        else
        {
            // Content that is not an int is stored as int.MinValue.
            this.myNum = int.MinValue;
        }
    }


    public void returnToPool()
    {
        // Static pool objects are only deactivated; all others are marked free for the pool.
        if (this.StateInPool == STATE_IN_POOL.STATIC)
        {
            gameObject.SetActive(false);
        }
        else
            MarkAsPoolFree();
    }


    public Vector2 getMySize()
    {
        return Area.Size;
    }

    public void setRolledUp()
    {
    }

    public override void UpdateContent()
    {

    }
}
