/*
 * Plays the banner shown when a dig ends. presetAndStart shows a finish or flawless message and
 * plays the particles; showFromTimeLeft shows a time-over message without them. Both place the
 * particle emitters near the view's side edges, make the texts invisible and activate the object.
 * Update then stops the miner once it leaves the view, pops each text in at its own start time and
 * calls the miner's finish handler once for a non-flawless finish. One second after `finish` it
 * deactivates itself.
 */
using UnityEngine;

public class EndDigAnimator : MonoBehaviour
{

	public Camera cam;
	public float[] startTexts = new float[2] {0.5f,0.8f};
	public tk2dTextMesh[] texts;
    public tk2dTextMesh mineName;
	public float textTime = 0.4f;
	float animTime = 0.0f;
	public float finish = 2f;
    public AnimationCurve showTextCurve;
    float speed = 1f;

    public ParticleSystem[] particles;
    public Transform[] particleTransforms;

    bool isFlawless;
    bool isFromFinish = true;

    public void presetAndStart(bool flawless = false)
    {
        isFromFinish = true;
        isFlawless = flawless;
        if (flawless)
        {
            texts[0].text = Language.Get("flawless");
            texts[1].text = "bonus";
        }
        else
        {
            // Adds one to the mine number from MineManager, then formats it with the localized
            // "mineX" string used as a numeric format.
            texts[0].text = (InGameSerializedSingleton<MineManager>.Instance.getMineNum(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex)+1).ToString(Language.Get("mineX"));
            texts[1].text = "completed";
        }
        // orthographicSize * aspect is the half-width of the view, so each emitter sits one unit
        // inside an edge. Even indices go left and odd indices go right.
        float cs = cam.orthographicSize*cam.aspect - 1;
        for (int a = 0; a < particleTransforms.Length; ++a)
        {
            Vector3 p = particleTransforms[a].localPosition;
            p.x = a % 2 == 0 ? -cs : cs;
            particleTransforms[a].localPosition = p;
        }

		// Texts start fully transparent and are committed now so nothing flashes before Update
		// fades them in.
		animTime = 0;
		foreach(var t in texts)
		{
			Color c = t.color;
			c.a = 0;
			t.color = c;
			t.Commit();
		}

		gameObject.SetActive(true);
        foreach (var p in particles)
        {
            p.Play();
        }
    }

    public void showFromTimeLeft()
    {
        // Leaving isFromFinish false stops Update from halting the miner or calling
        // finishMineFinished.
        isFromFinish = false;
        isFlawless = false;
        texts[0].text = Language.Get("time_over_top");
        texts[1].text = "time_over_down";

        float cs = cam.orthographicSize * cam.aspect - 1;
        for (int a = 0; a < particleTransforms.Length; ++a)
        {

            Vector3 p = particleTransforms[a].localPosition;
            p.x = a % 2 == 0 ? -cs : cs;
            particleTransforms[a].localPosition = p;
        }

        animTime = 0f;
        foreach (var t in texts)
        {
            Color c = t.color;
            c.a = 0;
            t.color = c;
            t.Commit();
        }

        gameObject.SetActive(true);
    }
	// Update is called once per frame
	void Update ()
    {
        // cAnimTime is this frame's time and animTime the previous frame's. Comparing the two
        // finds the single frame that crosses a threshold.
        float cAnimTime = animTime + Time.deltaTime;

        // Stops the miner once it is more than 15 units past the top edge of the view while it
        // moves up, or past the bottom edge otherwise.
        if (isFromFinish && (FunSingleton<Miner>.Instance.isUpUpUp ? FunSingleton<Miner>.Instance.transform.position.y > cam.transform.position.y + cam.orthographicSize + 15f : FunSingleton<Miner>.Instance.transform.position.y < cam.transform.position.y - cam.orthographicSize - 15f))
        {
            FunSingleton<Miner>.Instance.CurrentDestinationSpeed = 0f;
            FunSingleton<Miner>.Instance.audioPlayer.Stop();
            FunSingleton<Miner>.Instance.minerAnimator.pause();
        }

		// startTexts needs at least as many entries as texts.
		for (int c = 0; c < texts.Length; ++c)
		{
			if (cAnimTime > startTexts[c])
			{
                // fract runs 0 to 1 over half a second. With the default startTexts, text 0
                // animates from 0.5 s to 1.0 s.
                float fract = (cAnimTime - startTexts[c])*2f;
                // The second clause lets the first frame with fract >= 1 through once, so the
                // scale settles on the curve's end value.
                if (fract < 1f || (fract >= 1 && animTime - startTexts[c] < 0.5f))
				{
                    // Alpha reaches 1 at a quarter second, halfway through the scale curve.
                    float cFract = fract * 2;
                    if (cFract > 1)
                        cFract = 1;
                    Color nC = texts[c].color;
                    nC.a = cFract;
                    texts[c].color = nC;
					texts[c].Commit();
                    texts[c].transform.localScale = Vector3.one * showTextCurve.Evaluate(fract);
				}

			}
		}
        // This is true in only one frame, and only for a finish that is not flawless.
        if (isFromFinish && !isFlawless && cAnimTime >= finish && animTime < finish)
        {
            FunSingleton<Miner>.Instance.finishMineFinished();
        }
        if (cAnimTime > finish + 1f)
        {
            gameObject.SetActive(false);
            foreach (var pp in particles)
            {
                pp.Stop();
                pp.Clear();
            }
        }
        animTime = cAnimTime;
    }
}
