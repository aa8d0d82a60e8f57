/*
 * After each show, resets the default gui and the tab to index 0. LoadParameters lets a first
 * parameter of int 1 select index 2 instead, and then passes all parameters on to DefaultGui.
 */
using UnityEngine;

public class SwitchingGuiContainerWithParametrizedDefault : SwitchingGuiContainer
{
    public TabContainer tabs;

    public override void ShowFinished()
    {
        base.ShowFinished();
        switchDefaultGui(0);
        if (tabs != null)
        {
            tabs.switchDefaultTab(0);
        }
    }

    public override void LoadParameters(params object[] Parameters)
    {
        base.LoadParameters(Parameters);

        // Only int 1 is handled. When this container is switched to with parameters, this runs
        // before Show picks the default, so index 2 is used for that one show.
        if (Parameters != null && Parameters.Length > 0 && Parameters[0] is int)
        {

            int LoadParam = (int)Parameters[0];
            switch (LoadParam)
            {
                case 1:
                {
                    switchDefaultGui(2);
                    if (tabs != null)
                    {
                        tabs.switchDefaultTab(2);
                    }
                }
                break;
            }
        }

        //Load params to Default Instance
        DefaultGui.LoadParameters(Parameters);
    }

}
