// Stand-ins for tk2d's tk2dAnimatedSprite, tk2dSpriteAnimation, tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame:
// plays a clip's frames at its fps in Update, setting the sprite id, and reports the end of a clip.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[System.Serializable]
public class tk2dSpriteAnimationClip
{
	/// <summary>
	/// Unlike tk2d's enum, this stub has no RandomFrame or RandomLoop modes (tk2d numbers them 4
	/// and 5), so Single keeps tk2d's value of 6.
	/// </summary>
	public enum WrapMode { Loop, LoopSection, Once, PingPong, Single = 6 }

	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public tk2dSpriteAnimation anim;
	public int clipId;
	public bool playAutomatically;
	public AnimationCompleteDelegate animationCompleteDelegate;

	bool mPlaying;
	float mTime;

	public tk2dSpriteAnimationClip CurrentClip { get { return anim != null && clipId >= 0 && clipId < anim.clips.Length ? anim.clips[clipId] : null; } }

	void Start() { if (playAutomatically) Play(); }

	public void Play() { Play(clipId); }

	public void Play(int id)
	{
		clipId = id;
		mTime = 0f;
		mPlaying = CurrentClip != null;
		ShowFrame(0);
	}

	public void Stop() { mPlaying = false; }

	void ShowFrame(int frame)
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip == null || frame < 0 || frame >= clip.frames.Length) return;
		tk2dSpriteAnimationFrame f = clip.frames[frame];
		if (f.spriteCollection != null) collection = f.spriteCollection;
		spriteId = f.spriteId;
	}

	void Update()
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (!mPlaying || clip == null) return;
		mTime += Time.deltaTime;
		int n = clip.frames.Length;
		int frame = Mathf.FloorToInt(mTime * clip.fps);
		bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single;
		if (once || n == 0)
		{
			if (frame >= n)
			{
				ShowFrame(n - 1);
				mPlaying = false;
				if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
				return;
			}
		}
		else if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.LoopSection && frame >= n)
		{
			int ls = Mathf.Clamp(clip.loopStart, 0, n - 1);
			frame = ls + (frame - ls) % (n - ls);
		}
		else if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.PingPong && n > 1)
		{
			int p = frame % (2 * n - 2);
			frame = p < n ? p : 2 * n - 2 - p;
		}
		else frame %= n;
		ShowFrame(frame);
	}
}
