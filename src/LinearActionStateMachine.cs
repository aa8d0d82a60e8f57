/*
 * Ordered list of state actions. GoToState runs, one by one, the action of every state passed on
 * the way from ActualState to the target. SetNewActualState moves without running any.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LinearActionStateMachine 
{


    public List<System.Action> StateDelegates;
    public int ActualState;

    public LinearActionStateMachine(int startState, List<System.Action> states)
    {
        StateDelegates = states;
        ActualState = startState;

    }

    public void SetNewActualState(int n)
    {
        ActualState = n;

    }

    public void GoToState(int newState)
    {
        GoFromStateToState(ActualState, newState);
        ActualState = newState;
    }

    private void GoFromStateToState(int SourceState, int DestinationState)
    {
        if (SourceState == DestinationState)
        {
            return;
        }

        // Going up from 1 to 3 runs actions 2 then 3; going down from 3 to 1 runs 2 then 1. The
        // source's action never runs and the target's always does, and an index outside the list
        // throws.
        bool goTop = DestinationState > SourceState;

        if (goTop)
        {
            for (int i = SourceState + 1; i <= DestinationState; i++)
            {
                StateDelegates[i]();
            }
        }
        else
        {
            for (int i = SourceState - 1; i >= DestinationState; i--)
            {
                StateDelegates[i]();
            }

        }
    }
}
