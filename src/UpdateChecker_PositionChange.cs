/*
 * Watches a transform and raises PositionChanged each time it has moved more than the tolerance
 * from the last reported position. The distance is measured in the mode chosen in Setup: along y,
 * in world x and y, or in local x and y. Setup must run first, and until then, or after
 * FreeResources clears the transform, Update does nothing.
 */
using System;
using UnityEngine;

public class UpdateChecker_PositionChange : PoolableObjectActive
{
    public Transform _CheckedTransform;
    private TYPE_OF_CHECKING TypeOfChecking;
    private float ChangeTolerance;
    private Vector3 lastPositon;

    public enum TYPE_OF_CHECKING
    {
        DISTANCE_Y,
        DISTANCE_XY,
        DISTANCE_XY_LOCAL
    }

    public event Action PositionChanged;

    public override void FreeResources()
    {
        base.FreeResources();
        PositionChanged = null;
        _CheckedTransform = null;
    }

    public void Setup(Transform checkedTransform,float distanceTolerance, TYPE_OF_CHECKING typeOfChecking)
    {
        _CheckedTransform = checkedTransform;
        ChangeTolerance = distanceTolerance;
        TypeOfChecking = typeOfChecking;
        // The baseline is taken in the same space that the chosen mode measures in.
        lastPositon = typeOfChecking == TYPE_OF_CHECKING.DISTANCE_XY_LOCAL ? checkedTransform.localPosition : checkedTransform.position;
    }

    public override void InitialiseObject()
    {
        base.InitialiseObject();
    }

    void Update()
    {
        if (_CheckedTransform == null) {  return; }

        // The Vector2 conversion drops z. With tolerance 1 and a baseline at (0,0), moving to
        // (0.6,0.8) is exactly 1 and raises nothing, while (0.9,0.9) is about 1.27 and raises the
        // event.
        if ((TypeOfChecking == TYPE_OF_CHECKING.DISTANCE_Y && (ToolsVector.GetYDistance(lastPositon, _CheckedTransform.position)) > ChangeTolerance)
            ||
            (TypeOfChecking == TYPE_OF_CHECKING.DISTANCE_XY &&
                (Vector2.Distance(lastPositon, _CheckedTransform.position))
                > ChangeTolerance
            )
            ||
            (TypeOfChecking == TYPE_OF_CHECKING.DISTANCE_XY_LOCAL &&
                (Vector2.Distance(lastPositon, _CheckedTransform.localPosition))
                > ChangeTolerance
            )
            )
        {
            if (PositionChanged != null)
            {
                PositionChanged();
            }

            // The baseline resets after the handlers run, so later movement is measured from the
            // last reported position, not from where Setup started.
            if (TypeOfChecking == TYPE_OF_CHECKING.DISTANCE_XY_LOCAL)
            {
                lastPositon = _CheckedTransform.localPosition;
            }
            else
            {
                lastPositon = _CheckedTransform.position;
            }
        }
    }
}
