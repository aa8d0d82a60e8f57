/*
 * Pooled object that can be shown and hidden, either through instances of optional show and hide
 * action prefabs or, without one, by raising the start and finish steps at once. ShowStarted,
 * ShowFinished, HideStarted and HideFinished keep the in-progress flags and raise the public
 * events. With actions, these steps are reached through OnSomeActionStarted and
 * OnSomeActionFinished, matched by the prefab the action is an instance of. PoolDestroy on a shown
 * object hides it first, and the return to the pool then happens in HideFinished.
 */
using System;
using UnityEngine;

public class PoolableHideable : PoolableObject
{
    public event Action OnShowStarted;

    public event Action OnShowFinished;

    public event Action OnHideStarted;

    public event Action OnHideFinished;


    private bool _IsShowed = false;
    public bool IsShowed
    {
        get { return _IsShowed; }
        set
        {
            _IsShowed = value; }
    }

    /// <summary>
    /// Null means no action, and the matching property below then returns null.
    /// </summary>
    public ActionBasic _HideActionPrefab;
    public ActionBasic _ShowUpActionPrefab;

    public ActionBasic HideActionPrefab
    {
        get
        {
            return HasHideAction ? _HideActionPrefab : null;
        }
    }

    public ActionBasic ShowUpActionPrefab
    {
        get
        {
            return HasShowAction ? _ShowUpActionPrefab : null;
        }
    }

    /// <summary>
    /// Kept so that a Hide which interrupts the show can finish the show at once.
    /// </summary>
    private ActionBasic lastRunningShowAction;
    

    private bool hideInProgress = false;

    /// <summary>
    /// Kept so that a Show which interrupts the hide can finish the hide at once, if this object is
    /// still the action's handler.
    /// </summary>
    protected ActionBasic lastHideAction;

    private bool HasShowAction
    {
        get
        {
            return _ShowUpActionPrefab != null;
        }
    }

    private bool HasHideAction
    {
        get
        {
            return _HideActionPrefab != null;
        }
    }

    public bool showInProgres;

    /// <summary>
    /// Events and IsShowed are reset so a reused instance starts hidden with no listeners from its
    /// earlier use.
    /// </summary>
    public override void FreeResources()
    {
        base.FreeResources();
        OnShowStarted = null;
        OnShowFinished = null;
        OnHideStarted = null;
        OnHideFinished = null;

        IsShowed = false;
    }

    public override void PoolDestroy()
    {
        if (IsPrefab) throw new Exception("You are calling destroyPooled on prefab !! at object " + this.gameObject.name);

        // If the object is shown, Hide runs and HideFinished frees it once this flag is set. If a
        // hide is already running, that hide's HideFinished does the freeing. Otherwise the object
        // is freed now.
        if (!WasDestroyPooledCalled)
        {
            WasDestroyPooledCalled = true;

            if (IsShowed)
            {
                Hide();
            }
            else if (!hideInProgress)
            {
                SimplePoolDestory();
            }
        }
        else
        {
            Debug.LogWarning("Free was already called on gameobject " + this.gameObject.name + " and it was called again, I am ignoring it");
        }
    }

    virtual public void Show()
    {
        // The renderer is enabled even when the object is already shown.
        if (GetComponent<Renderer>() != null) GetComponent<Renderer>().enabled = true;

        if (IsShowed == false)
        {

            if (hideInProgress)
            {
                Debug.LogError("show called during hideing");
                if (lastHideAction != null && lastHideAction.IsRunning && lastHideAction.ActionHandlerObject == this)
                {
                    lastHideAction.finisNow();
                }

            }

            IsShowed = true;

            // The object is active before the show action starts or any show event fires.
            gameObject.SetActive(true);

            if (ShowUpActionPrefab != null)
            {
                lastRunningShowAction = ShowUpActionPrefab.GetInstance(gameObject, this);
                lastRunningShowAction.Run();
            }
            else
            {
                // Without a show action both steps run now, so ShowFinished fires before Show
                // returns.
                ShowStarted();
                ShowFinished();
            }
        }
    }

    virtual public void Hide()
    {
        if (IsShowed == true)
        {
            if (showInProgres)
            {
                Debug.LogError("hide called during showing!!! " + name);

                if (lastRunningShowAction != null)
                {
                    lastRunningShowAction.finisNow();
                }
            }
            // Cleared before the hide action starts, so a Show called during the hide takes the
            // interrupt path in Show.
            IsShowed = false;

            if (HasHideAction)
            {
                lastHideAction = HideActionPrefab.GetInstance(gameObject, this);
                lastHideAction.Run();
            }
            else
            {
                // Without a hide action, HideFinished runs now: the object is deactivated and, if
                // PoolDestroy was called, freed before Hide returns.
                HideStarted();
                HideFinished();
            }
        }
    }

    public override void OnSomeActionStarted(ActionBasic startedAction)
    {
        base.OnSomeActionStarted(startedAction);


        // The hide prefab is checked first; an action that matches neither prefab leaves the flags
        // alone.
        if (startedAction.IsInstanceOf(HideActionPrefab))
        {
            HideStarted();
        }
        else if (startedAction.IsInstanceOf(ShowUpActionPrefab))
        {
            ShowStarted();
        }
    }

    public override void OnSomeActionFinished(ActionBasic finishedHideAction)
    {
        base.OnSomeActionFinished(finishedHideAction);

        if (finishedHideAction.IsInstanceOf(HideActionPrefab))
        {
            HideFinished();
            // Cleared so that a later Show no longer tries to finish this action.
            lastHideAction = null;
        }
        else if (finishedHideAction.IsInstanceOf(ShowUpActionPrefab))
        {
            ShowFinished();
            lastRunningShowAction = null;
        }
    }

    virtual public void ShowStarted()
    {
        showInProgres = true;

        if (OnShowStarted != null) OnShowStarted();
    }

    virtual public void ShowFinished()
    {
        showInProgres = false;

        if (OnShowFinished != null) OnShowFinished();
    }

    virtual public void HideStarted()
    {
        hideInProgress = true;

        if (OnHideStarted != null) OnHideStarted();
    }

    virtual public void HideFinished()
    {
        hideInProgress = false;

        // Deactivated before the OnHideFinished listeners run.
        gameObject.SetActive(false);

        if (OnHideFinished != null) OnHideFinished();

        // Set by PoolDestroy; this is where a pool destroy deferred by a hide completes.
        if (WasDestroyPooledCalled)
        {
            DestroyHideFinished();
        }
    }

    /// <summary>
    /// Overridable last step of a destroy deferred by a hide; the base returns the object to its
    /// pool.
    /// </summary>
    virtual public void DestroyHideFinished()
    {              
        SimplePoolDestory();
    }
}
