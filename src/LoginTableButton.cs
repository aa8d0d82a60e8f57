/*
 * Table item for the Facebook login slot. A click subscribes fbLoginChanged and starts the login.
 * The handler unsubscribes itself and refreshes the table so the list is rebuilt. Instead of being
 * pooled, returnToPool moves it under the table's grandparent and deactivates it.
 */
using UnityEngine;

public class LoginTableButton : Gui, IGuiContainable
{
    public UITableWithPooledContent table;
    
    public CameraSizeSetter camSizeSetter;
    
    protected override void Awake()
    {
        if (camSizeSetter != null)
        {
            camSizeSetter.Awake();
        }
        base.Awake();
        if (table != null)
        {
            // The click is wired only when a table is assigned, since fbLoginChanged refreshes
            // that table.
            UIEventListener.Get(gameObject).onClick += clicked;
        }
        
    }
    public void fbLoginChanged()
    {
        // A one-shot handler: removing itself first means each click refreshes the table once.
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged -= fbLoginChanged;
        table.UpdateContent();
    }
    
    public void clicked(GameObject go)
    {
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += fbLoginChanged;
        InGameSerializedSingleton<OnlineFeatures>.Instance.tryLoginFB(go);
    }
    
    #region IGuiContainable implementation
    public object GetContent ()
    {
        return null;
    }
    
    public void LoadFromContent (object content)
    {
        
    }
    
    public void returnToPool()
    {
        if (table != null)
        {
            transform.parent = table.transform.parent.parent;
        }
        gameObject.SetActive(false);
    }
    
    public Vector2 getMySize ()
    {
        return Area.Size;
    }
    
    public void setRolledUp ()
    {
        
    }
    #endregion
}
