/*
 * Spawns a pooled particle system at the target's position, enables emission, sets Z to Z_DEPTH
 * and plays it. ActionTime is taken from the system's duration. With StickToObject the system
 * follows the target's X and Y each fixed step. Freeing resources turns emission off, and
 * returning this action to the pool also returns the particle instance.
 */
using UnityEngine;

public class PlayParticleSystemAction : ActionWithDuration {
    public PoolableObject particleSystemPrefabToPlay;
    public PoolableObject _particleSystemInstanceToPlay;
    public bool StickToObject = false;
    public bool BehindMinerZ = false;
    public float Z_DEPTH = 0;
    public override void PoolDestroy() {
        base.PoolDestroy();
        // Skipped when no particle instance has been spawned or assigned.
        if (_particleSystemInstanceToPlay != null) {
            _particleSystemInstanceToPlay.PoolDestroy();
        }
    }

    protected override void StartAction() {
        base.StartAction();
        this._particleSystemInstanceToPlay = particleSystemPrefabToPlay.PoolInstantiate();
        this._particleSystemInstanceToPlay.transform.position = PhasedObjectInstance.transform.position;
        this._particleSystemInstanceToPlay.GetComponent<ParticleSystem>().enableEmission = true;
        // The inspector's ActionTime is overwritten at each start with the particle system's
        // duration.
        this.ActionTime = this._particleSystemInstanceToPlay.GetComponent<ParticleSystem>().duration;
        this._particleSystemInstanceToPlay.UpdateZPosition(Z_DEPTH);
        this._particleSystemInstanceToPlay.GetComponent<ParticleSystem>().Play();
    }

    public override void FreeResources()
    {
        base.FreeResources();
        this._particleSystemInstanceToPlay.GetComponent<ParticleSystem>().enableEmission = false;
    }

    protected override void ActionFixedUpdate() {
        base.ActionFixedUpdate();
        // Only X and Y follow the target; Z keeps the Z_DEPTH set at start.
        if (StickToObject) {
            ToolsGameObject.UpdateXPosition(this._particleSystemInstanceToPlay.transform, this.phasedObjectInstance.transform.position.x);
            ToolsGameObject.UpdateYPosition(this._particleSystemInstanceToPlay.transform, this.phasedObjectInstance.transform.position.y);
        }
    }
}
