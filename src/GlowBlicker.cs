/*
 * Blinks a set of glow objects on a 0.2-second step: startBlick resets the counter and hides them
 * all, Update advances it and lights the matching glows, and stopBlick deactivates the whole
 * object.
 */
using UnityEngine;

public class GlowBlicker : MonoBehaviour
{
    public GameObject[] glows;
    private float timer = 0;
    private const float blickInterval = 0.2f;
    public int startNum = 0;

    private int showed = 0;

    public void startBlick()
    {
        showed = startNum;
        timer = 0;
        gameObject.SetActive(true);
        for (int a = 0; a < glows.Length; a++)
        {
            if (glows[a] != null) { glows[a].SetActive(false); }

        }
    }

    public void stopBlick()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= blickInterval)
        {

            timer -= blickInterval;
            showed++;
            int offset = glows.Length / 2;
            if (showed > glows.Length) { showed -= offset; }

            for (int a = 0; a < glows.Length; a++)
            {
                if (glows[a] != null) { glows[a].SetActive(false); }      
            }

            for (int a = 0; a < glows.Length; a++)
            {
                if (glows[a] != null)
                {
                    // With 4 glows, offset is 2 and showed runs 1,2,3,4,3,4…; glow 0 lights at 1
                    // and glow 1 at 2, then glows 0 and 2 light together, then 1 and 3, because a
                    // negative (showed - a) never gives 1.
                    if ((showed - a) % offset == 1)
                        glows[a].SetActive(true);

                }
            }
        }
    }
}
