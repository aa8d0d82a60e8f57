/*
 * Inspector data for one tab: its click collider, the screen it opens and the background sprite
 * that TabContainer restyles.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Tab : Gui
{
    public Collider ButtonCollider;
    public Gui AssociatedScreen;
    public UISprite Background;
}
