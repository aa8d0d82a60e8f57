/*
 * Returns a pooled object to its pool once its vertical distance from the miner reaches
 * FreeAfterDistance. WasFreeCalled makes this happen once per use, and InitialiseObject clears it
 * when the pool hands the object out again.
 */
using UnityEngine;

class FreePooledObjectInMinerDistance : FunBehaviour
{
	public PoolableObject poolableScript;
	public bool WasFreeCalled = false;
    public float FreeAfterDistance = 5f;

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        this.WasFreeCalled = false;
    }

    public override void FreeResources()
    {
        base.FreeResources();
    }

	protected override void Awake()
	{
        base.Awake();
		this.poolableScript = GetComponent<PoolableObject>();
	}
	
	protected virtual void Update()
	{
		// Only objects the pool currently marks as USED are checked.
		if (!this.WasFreeCalled && this.poolableScript.StateInPool == PoolableObject.STATE_IN_POOL.USED && Mathf.Abs(FunSingleton<Miner>.Instance.transform.localPosition.y - this.transform.localPosition.y) >= this.FreeAfterDistance)
		{
			this.WasFreeCalled = true;
			this.poolableScript.MarkAsPoolFree();
		}
	}
}
