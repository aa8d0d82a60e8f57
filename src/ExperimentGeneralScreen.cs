/*
 * On show start, flags the experiment menu in the game controller, runs the base show, resets the
 * experiment screen's button and tells tutorial progress the screen was shown.
 */
using UnityEngine;

public class ExperimentGeneralScreen : GuiRoot {
    
    public ExperimentScreen experimentScreen;

    public override void ShowStarted() {
        FunSingleton<GameController>.Instance.setMenu("menu - experiment", true );
        
        base.ShowStarted();
        experimentScreen.resetButton();
        InGameSerializedSingleton<TutorialProgressManager>.Instance.experimentScreenShowed();
    }
}
