/*
 * On enable, builds bodyCount pooled segments under the worm, sets head and body sprites from the
 * selected mine's background type and sizes the capsule collider to the segment count. Any extra
 * segments go back to the pool. Every third fixed step, each segment shifts sideways by
 * bodyPartOffsetX. If the TargetingEnemy on the same object was collected, disabling the worm
 * plays a worm particle at each segment.
 */
using System.Collections.Generic;
using UnityEngine;

public class WormBody : FunBehaviour {

    private int _updateCnt = 0;
    public int[] wormHeadSprite;
    public int[] wormBodySprite;
    public PoolableObject bodyPartPrefab;
    public Transform head;
    public float bodyPartOffsetX = 0.3f;
    public float bodyPartOffsetY = 2.52f;
    public float firstBodyOffsetY = 2.8f;
    public float baseHeight = 1.5f;
    public float heightStep = 2.5f;
    public float baseY = -0.35f;
    public float yStep = -1.25f;
    
    public List<Transform> bodyParts;

    private int startStep = 0;
    CapsuleCollider _collider;
    TargetingEnemy myBase;
    /// <summary>
    /// Shared by all worms; TargetingEnemy also uses it to place the worm further off-screen.
    /// </summary>
    static public int bodyCount = 9;
    static public Vector3 speedInGame = new Vector3(0, 7f, 0);

    protected override void Awake() {
        base.Awake();
        bodyParts = new List<Transform>(10);
        _collider = GetComponent<CapsuleCollider>();
        myBase = GetComponent<TargetingEnemy>();
    }

    private void setBodyPartsPosition() {
        for (int i = 0; i < bodyParts.Count; i++) {
            int step = i + startStep;
            float xOffset = 0;
            // Odd steps alternate sides: a step % 4 of 1 gives +offset, 3 gives -offset, and even
            // steps sit at 0. Segments hang below the head, the first at 2.8 and then every 2.52
            // units, so the third is at -2.8 - 2 × 2.52 = -7.84.
            if (step % 2 != 0) {
                if (step % 4 == 1) {
                    xOffset = bodyPartOffsetX;
                }
                else {
                    xOffset = -bodyPartOffsetX;
                }
            }
            bodyParts[i].localPosition = new Vector3(xOffset, -firstBodyOffsetY - i * bodyPartOffsetY, -0.01f*(i+1));
        }
    }

    void FixedUpdate() {
        _updateCnt++;
        if (_updateCnt % 3 != 0) {
            return;
        }

        for (int i = 0; i < bodyParts.Count; i++) {
            float addX = bodyPartOffsetX;
            // Segments whose phase (i + startStep) % 4 is 0 or 1 move by -offset and the rest by
            // +offset; advancing startStep by 3 shifts every phase.
            if ((i + startStep) % 4 < 2) {
                addX *= -1;
            }
            bodyParts[i].Translate(addX, 0, 0);
        }

        startStep += 3;
    }

    void OnDisable() {
        if (myBase != null && myBase.isCollected() ) {
            for (int i = 0; i < bodyParts.Count; i++) {
                ParticlesPlayer.particlePlayer.playParticle(ParticlesPlayer.ParticleType.Worm, bodyParts[i]);
            }
        }
    }
    void OnEnable() {
        int bgType = (int) InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineBGType;
        head.GetComponent<tk2dSprite>().spriteId = wormHeadSprite[bgType];
        for (int i = 0; i < bodyCount; i++) {
            if (bodyParts.Count <= i) {
                Transform newBody = ((PoolableObject) bodyPartPrefab.PoolInstantiate()).transform;
                 
                newBody.parent = transform;
                bodyParts.Add(newBody);
            }
            bodyParts[i].GetComponent<tk2dSprite>().spriteId = wormBodySprite[bgType];
        }

        while (bodyCount < bodyParts.Count) {
            bodyParts[bodyParts.Count - 1].GetComponent<PoolableObject>().MarkAsPoolFree();
            bodyParts.RemoveAt(bodyParts.Count - 1);
        }
        startStep = 0;
        _updateCnt = 0;
      
        setBodyPartsPosition();
        // With 9 segments the height is 1.5 + 9 × 2.5 = 24 and the center y is -0.35 + 9 × -1.25 =
        // -11.6.
        _collider.height = baseHeight + bodyParts.Count * heightStep;
        _collider.center = new Vector3(0, baseY + bodyParts.Count * yStep, 0);
    }
}
