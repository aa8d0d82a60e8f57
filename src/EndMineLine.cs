/*
 * Finish line of a mine, carrying a column of LineCollider rows below it. minePreset must run
 * before addCoin or onCollide. It builds the rows once, then resets a per-row list of registered
 * pickups on every dig. When a row reports a hit, onCollide collects that row's pickups. When the
 * drill touches the line itself, the dig ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndMineLine : MonoBehaviour
{
    Transform cachedTransform;
    tk2dSprite sprite;

    public AudioClip finishSound;

    public LineCollider lineCol;
    List<LineCollider> colliders;

    /// <summary>
    /// One list per collider row, indexed by the row number handed to each LineCollider.
    /// </summary>
    List<List<TakeableObject>> takeableObjects = new List<List<TakeableObject>>();

    public void minePreset()
    {
        if (colliders == null)
        {
            colliders = new List<LineCollider>();
            colliders.Add(lineCol);

            for (int i = 0; i < 6; i++)
            {
                colliders.Add(Instantiate(lineCol) as LineCollider);
                colliders[i + 1].transform.parent = colliders[0].transform.parent;
                colliders[i + 1].transform.localScale = colliders[0].transform.localScale;
                // Six clones are spaced 5 units apart below the original, at y = -7, -12 and so on
                // down to -32, giving seven rows in all.
                colliders[i + 1].transform.localPosition = new Vector3(0, -(7 + i * 5), 0);
            }
        }

        for (int i = 0; i < colliders.Count; i++)
        {
            if (takeableObjects.Count <= i)
                takeableObjects.Add(new List<TakeableObject>());
            else
                takeableObjects[i].Clear();
            // Gives each row its index and this line, so the row can call back onCollide.
            colliders[i].prepara(i,this);
        }
    }

    public void addCoin(TakeableObject ta,int row)
    {
        takeableObjects[row].Add(ta);
    }

    public void onCollide(int num)
    {
        for (int i = 0; i < takeableObjects[num].Count;i++)
        {
            // Skips pickups that were already collected, since OnMinerCoinMagnetCollision sets
            // this flag.
            if (!takeableObjects[num][i].HasCollidedSinceInstatiation)
            {
                takeableObjects[num][i].OnMinerCoinMagnetCollision();
            }
        }
    }

    void Start()
    {
        cachedTransform = transform;
        sprite = GetComponent<tk2dSprite>();

        // The width and position of the line follow every scale change from the size manager.
        SizeManagerForGeneratig.Instance.onScaleChanged += setSizeAndPos;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Miner" && other.name=="MinerDrill")
        {
            // Only the MinerDrill object counts. finishMine gets true, along with the end depth
            // and finish sound, only when the tutorial allows finishing.
            if (GameController.Instance.tutorialControler.canFinish)
            {
                Miner.Instance.finishMine(true);
                DepthController.Instance.updateToEndMeters();
                ParticlesPlayer.particlePlayer.playSound(finishSound, 1);
            }
            else
            {
                Miner.Instance.finishMine(false);
            }
        }
    }

    void setSizeAndPos(float scale, float offset)
    {
        var local = cachedTransform.localPosition;

        bool isUpUpUp = Miner.Instance.isUpUpUp;

        Vector3 lcS = sprite.scale;
        // Keeps a constant width in parent space: a scale of 2 gives a sprite x-scale of 150.
        lcS.x = 300 / scale;
        sprite.scale = lcS;

        local = cachedTransform.localPosition;
        local.x = -offset;
        cachedTransform.localPosition = local;
        // Flips the line upside down for UpUpUp mines.
        if (isUpUpUp)
        {
            cachedTransform.localRotation = Quaternion.Euler(180, 0, 0);
        }
        else
        {
            cachedTransform.localRotation = Quaternion.identity;
        }
    }
}
