/*
 * Waits for the configured hide action to finish, then switches the description holder to the
 * chosen skill, but only if the holder is still shown; otherwise it logs a warning.
 */
using UnityEngine;

public class ChangeScripForSkillContainer : FunBehaviour
{
	public SkillDescriptionHolder descriptionHolder;
	public SkillDescriptionHolder.skillEnum skillToDisplay;

	public ActionBasic hideAction;

	public override void OnSomeActionFinished (ActionBasic finishedHideAction)
	{
		base.OnSomeActionFinished (finishedHideAction);

		if(finishedHideAction.IsInstanceOf(hideAction))
		{
			if(descriptionHolder.IsShowed)
			{
				descriptionHolder.setInnerItems(skillToDisplay);
			}else{
				Debug.LogWarning("stats description holder hide during show content run!");
			}
		}
	}
}
