/*
 * Shows the miner's mouth on a sprite and a clone sprite, choosing the sprite name by the
 * MouthState value used as an index into spriteNames. updateMouth can set an expression that
 * Update reverts to basic after a given number of seconds. lockInState fixes an expression until
 * resetShow runs.
 */
using UnityEngine;

public class MinerMouthInGame : MonoBehaviour
{
    public static string[] spriteNames = new string[]{ "pusa_4", "pusa_3", "pusa_1", "pusa_2" };
 
    public tk2dSprite mouthSprite;
    public tk2dSprite clonemouthSprite;
    MouthState useState;
    bool locked;
    float changeAfter = -1;

    public void resetShow()
    {
        useState = MouthState.basic;
        // The (int) cast ties each enum value to its array slot: basic 0, good 1, bad 2, drill 3.
        mouthSprite.spriteId = mouthSprite.GetSpriteIdByName(spriteNames[(int)useState]);
        clonemouthSprite.spriteId = mouthSprite.spriteId;
        changeAfter = -1;
        locked = false;
    }

    public void lockInState(MouthState state)
    {
        useState = state;
        mouthSprite.spriteId = mouthSprite.GetSpriteIdByName(spriteNames[(int)useState]);
        clonemouthSprite.spriteId = mouthSprite.spriteId;
        changeAfter = -1;
        locked = true;
    }

    public bool isLocked
    {
        get { return locked; }
    }

    public void updateMouth(MouthState state, float time = -1f)
    {
        if (!locked)
        {
            // Once drill is shown, only another drill request gets through; everything else is
            // ignored until resetShow, lockInState or the timer.
            if ((useState == MouthState.drill && state != MouthState.drill) == false)
            {
                mouthSprite.spriteId = mouthSprite.GetSpriteIdByName(spriteNames[(int)state]);
                clonemouthSprite.spriteId = mouthSprite.spriteId;
                // A time of zero or less means no timeout, so the expression stays until something
                // replaces it.
                changeAfter = time;
                useState = state;
            }
        }
    }

    void Update()
    {
        if (changeAfter > 0)
        {
            changeAfter -= Time.deltaTime;
            if (changeAfter <= 0)
            {
                // Setting useState to basic first lets the drill guard in updateMouth pass, so a
                // timed drill mouth can also revert.
                useState = MouthState.basic;
                updateMouth(MouthState.basic, -1);
            }
        }
    }

    public enum MouthState
    {
        basic = 0,
        good = 1,
        bad = 2,
        drill = 3
    }
}
