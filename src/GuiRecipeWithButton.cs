/*
 * Routes clicks on ButtonCollider to the virtual OnButtonClicked, which is empty here and
 * overridden by subclasses. InitialiseObject adds the click handler and FreeResources removes it,
 * so each setup needs a matching release.
 */
using UnityEngine;
using System;

public class GuiRecipeWithButton : GuiRecipe
{
    public Collider ButtonCollider;


    public event Action<GuiElementItemWithButton> ItemClicked;


    public override void InitialiseObject()
    {
        base.InitialiseObject();

        UIEventListener.Get(ButtonCollider.gameObject).onClick += InternalClickHandle;


    }

    public override void FreeResources()
    {
        base.FreeResources();

        UIEventListener.Get(ButtonCollider.gameObject).onClick -= InternalClickHandle;

    }

    void InternalClickHandle(GameObject go)
    {
        OnButtonClicked();
    }


    protected virtual void OnButtonClicked()
    {

    }
}
