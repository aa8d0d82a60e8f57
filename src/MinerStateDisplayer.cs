/*
 * Shows a single status icon for poison, fire and control effects, hiding it when none is active.
 * Each start or stop call sets its flag and then picks the icon, with control first, then fire,
 * then poison.
 */
using UnityEngine;

public class MinerStateDisplayer : MonoBehaviour
{
    public tk2dSprite sprite;

    public int controlId = 13;
    public int fireId = 12;
    public int poisonId = 11;
     bool poison, fire, control;

    public void reset()
    {
        // Hides the icon without calling changeImage, so the sprite id stays whatever was shown
        // last.
        gameObject.SetActive(false);
        poison = fire = control = false;
    }
    void changeImage()
    {
        // Poison is the fallback id; it is shown only when neither control nor fire is set.
        int useSprite = poisonId;
        if (control)
            useSprite = controlId;
        else if (fire)
            useSprite = fireId;

        sprite.spriteId = useSprite;
        gameObject.SetActive(control || fire || poison);
    }

    public void startPoison()
    {
        poison = true;
        changeImage();
    }
    public void stopPoison()
    {
        poison = false;
        changeImage();
    }
    public void startFire()
    {
        fire = true;
        changeImage();
    }
    public void stopFire()
    {
        fire = false;
        changeImage();
    }
    public void startControl()
    {
        control = true;
        changeImage();
    }
    public void stopControl()
    {
        control = false;
        changeImage();
    }
}
