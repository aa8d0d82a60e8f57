/*
 * The equipment part of the inventory: switches between the main equipment screen (the miner
 * with a slot per category) and the selection screen of one category. The main screen shows the
 * equipped item and the badge count of each slot and passes moods to the miner's mouth.
 */
using UnityEngine;

public class EquipmentSwitchingContainer : SwitchingGuiContainer
{
	/// <summary>
	/// The main equipment screen: one slot per category and the miner wearing the equipment.
	/// </summary>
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
				return new EquipmentItem[] { Helmet, Pickaxe, Clothes, Magic, Ring, Lantern };
			}
		}

		/// <summary>
		/// Loads every slot with the item equipped in its category (or the empty slot picture).
		/// </summary>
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

		/// <summary>
		/// Shows on each slot the badge count of its category (counts are indexed by category).
		/// </summary>
		public void updatebadges(int[] counts)
		{
			foreach (EquipmentItem slot in Slots)
			{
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
