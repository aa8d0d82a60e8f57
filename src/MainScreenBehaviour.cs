using UnityEngine;

// TutorialGameController.startFirstEquipment takes the phases as an int.
public class MainScreenBehaviour : MonoBehaviour
{
	public class TutorialLayer
	{
		public enum LayerTypePhase
		{
			// The chest decision screen is about to show: point at its open button first.
			treasureShowDecisionOn5thMegaQuest = 0,
			// The item-found screen is about to show: point at its OK button first.
			treasureShownShow5thMegaquest = 1,
			// Back on the main screen: go straight to equipping.
			homeClosed = 2
		}
	}
}
