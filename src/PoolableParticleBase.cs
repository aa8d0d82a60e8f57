/*
 * Particle effect with a lifetime timer. myTime stays at float.MinValue while idle and is reset to
 * 0 when showing finishes. Update then starts the particles after startTime, and after startTime
 * plus liveTime it either marks the object pool-free or hides it.
 */
using UnityEngine;

public class PoolableParticleBase : PoolableHideable {
    public ParticleSystem particles;
    public float startTime = 0;
    public float liveTime = 2.5f;
    public bool destroyAfterLivetime = true;


    /// <summary>
    /// Adding frame times to float.MinValue leaves it unchanged, so the timer stays idle until
    /// ShowFinished resets it.
    /// </summary>
    public float myTime = float.MinValue;

    public bool started = false;


    public Renderer materialToChange;

    public override void ShowFinished()
    {
        base.ShowFinished();
        myTime = 0;
        started = false;
    }

    public override void HideStarted()
    {
        base.HideStarted();
        myTime = float.MinValue;
    }

    public override void HideFinished()
    {
        base.HideFinished();
        clearParticles();
    }

    public void setMaterial(Material mat)
    {
        if (materialToChange != null)
        {
            materialToChange.material = mat;
            return;
        }

        particles.GetComponent<Renderer>().material = mat;
    }



    private void clearParticles()
    {
        particles.Stop();
        particles.Clear();
        myTime = float.MinValue;
    }

    private void OnDisable()
    {

        // If the object is disabled while still USED, it is cleared and marked free.
        if (StateInPool == STATE_IN_POOL.USED)
        {
            clearParticles();
            MarkAsPoolFree();
        }
    }

    // Update is called once per frame
    void Update () {
        myTime += Time.deltaTime;
        if (myTime > startTime && !started)
        {
            particles.Play();
            started = true;
        }

        // With startTime 0 and liveTime 2.5, the particles start on the first frame, and this
        // branch runs once myTime passes 2.5 seconds of scaled time.
        if (myTime > startTime+liveTime)
        {
            if (destroyAfterLivetime)
            {
                clearParticles();
                MarkAsPoolFree();
            }
            else
            {
                Hide();
            }
        }
                
	}
}
