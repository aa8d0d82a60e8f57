/*
 * Holds the main equipment screen with six category slots and the selection screen, and exposes a
 * static Instance that falls back to a scene search if Awake has not run yet. Awake makes the main
 * screen the default unless one is already set, and OnDestroy clears the static reference only
 * when it still points at this object.
 */
using UnityEngine;

public class EquipmentSwitchingContainer : SwitchingGuiContainer
{
	public class MainScreen : EquipmentScreen
	{
		public EquipmentItem Helmet;
		public EquipmentItem Pickaxe;
		public EquipmentItem Clothes;
		public EquipmentItem Magic;
		public EquipmentItem Ring;
		public EquipmentItem Lantern;
		public MinerMouthInGame mouth;

		private EquipmentItem[] Slots
		{
			get
			{
				// A new array in category order on each read; unassigned slots are null and
				// skipped by callers.
				return new EquipmentItem[] { Helmet, Pickaxe, Clothes, Magic, Ring, Lantern };
			}
		}

		public void pregenerate()
		{
			foreach (EquipmentItem slot in Slots)
			{
				if (slot != null)
				{
					slot.LoadFromContent(EquipmentInventory.Instance.GetEquippedItem(slot.Category));
				}
			}
		}

		// counts are indexed by category.
		public void updatebadges(int[] counts)
		{
			foreach (EquipmentItem slot in Slots)
			{
				// Categories past the end of counts get no badge update.
				if (slot != null && (int)slot.Category < counts.Length)
				{
					slot.showBadge(counts[(int)slot.Category]);
				}
			}
		}

		public void updateMouth(MinerMouthInGame.MouthState state, float time)
		{
			if (mouth != null)
			{
				mouth.updateMouth(state, time);
			}
		}

		public override void UpdateContent()
		{
			base.UpdateContent();
			pregenerate();
		}
	}

	private static EquipmentSwitchingContainer _instance;

	public MainScreen MainEquipmentScreen;

	public EquipmentSelectionScreen EquipmentSelection;

	public static EquipmentSwitchingContainer Instance
	{
		get
		{
			if (_instance == null)
			{
				// Stays null if no such object is in the scene.
				_instance = Object.FindObjectOfType(typeof(EquipmentSwitchingContainer)) as EquipmentSwitchingContainer;
			}
			return _instance;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
		if (DefaultGui == null)
		{
			DefaultGui = MainEquipmentScreen;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
