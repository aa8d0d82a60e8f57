/*
 * Spinner wheel slot. SpinnerItemData describes one reward: its type, count and item name, plus
 * how it looks and how it is added to the player's inventory. The MonoBehaviour shows a reward's
 * sprite, blinks it, and squashes its height to match its vertical position on the wheel. Static
 * helpers roll random rewards from cumulative probability tables and a cached ingredient pool.
 * reload called before Start is held in toReload and applied in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinnerItem :MonoBehaviour
{
	/// <summary>
	/// One reward entry. For item, food and treasure rewards, dataName is the key that resolves the
	/// inventory item lazily; for boosters it is the booster name.
	/// </summary>
	public class SpinnerItemData
	{
		public RewardType rewardType;
		InventoryItem _data;
		public int count;
		
		public string dataName = "";
		
		public SpinnerItemData ()
		{
			rewardType = RewardType.coin;
			setData( null );
			count = 1;
		}
		
		public InventoryItem data
		{
			get
			{
				// The lookup by name runs only for item, food and treasure rewards, and only while
				// nothing is cached. Other types return whatever setData stored, often null.
				if ( _data == null && dataName != "" )
					if ( rewardType == RewardType.item ||
						rewardType == RewardType.food ||
						rewardType == RewardType.treasure )
					{
						_data = ResourcesManager.Instance.getItemByName( dataName );
					}
					return _data;
			}
		}
		
		/// <summary>
		/// Copies the cached item reference along with the name, so the copy does not look it up
		/// again.
		/// </summary>
		public SpinnerItemData copy ()
		{
			return new SpinnerItemData(){ rewardType = rewardType, dataName = dataName, _data = _data, count = count };
			
		}
		
		/// <summary>
		/// Keeps dataName in step with the item; passing null clears the name as well.
		/// </summary>
		public void setData ( InventoryItem d )
		{
			_data = d;
			if ( d != null )
			{
				dataName = d.name;
			}
			else
			{
				dataName = "";
			}
		}
		
		public float getScale ()
		{
			switch ( rewardType )
			{
			case RewardType.item:
				// Equipment items take their scale from the per-category table; other items use
				// 0.8.
				if ( data is InventoryItemEquipment )
				{
					return EquipmentInventory.spriteScale[(int)(data as InventoryItemEquipment).Category ];
				}
				return 0.8f;
				
			case RewardType.treasure: return 0.7f;
			case RewardType.booster: return 0.6f;
			case RewardType.crystal: return 0.9f;
			}
			return 1.0f;
		}
		
		public enum RewardType
		{
			coin,
			item,
			crystal,
			booster,
			food,
			treasure,
			dust,
			energy,
			HELMET,
			PICKAXE,
			CLOTHES,
			MAGIC,
			RING,
			LANTERN
		}
		
		public string SpriteName
		{
			get
			{
				if ( rewardType == RewardType.coin )
				{
					return SpecialInvetory.Instance.CoinItem;
				}
				else if ( rewardType == RewardType.crystal )
				{
					return SpecialInvetory.Instance.DiamondItem;
				}	
				else if ( rewardType == RewardType.booster )
				{
					return ScreenGuiContainer.Instance.BoosterScreen.getSpriteNameForBooster( dataName );
				}	
				else if ( rewardType == RewardType.treasure )
				{
					return "item-chest-wooden";
				}
				else if ( rewardType == RewardType.dust )
				{
					return DialogGui.magicDustFlaskSpriteName;
				}
				else if ( rewardType == RewardType.energy )
				{
					return "menu-energy-battery-big";
				}
				else if ( rewardType >= RewardType.HELMET && rewardType <= RewardType.LANTERN  )
				{
					return EquipmentItem.equipmentIcons[(int)rewardType-(int)RewardType.HELMET];
				}
				else
				{
					return data.SpriteName;
				}
			}
		}
		
		/// <summary>
		/// Returns false only when an item or equipment reward finds no room. An item the player
		/// already holds is added without a slot check. With dialog true, room is checked through
		/// canAdd; otherwise it must be a free slot. Food adds nothing but still returns true.
		/// </summary>
		public bool addToInventory ( bool dialog = true  )
		{
			switch ( rewardType )
			{
			case RewardType.item:
				if ( InventoryOfItems.Instance.GetAmount( dataName ) > 0 || 
					( dialog && InventoryControler.Instance.canAdd( false, null, null ) ) ||
					( !dialog && InventoryControler.Instance.haveFreeSlot() )	)
				{
					InventoryOfItems.Instance.Add( dataName, count, true );		
				}
				else
				{
					return false;
				}
				break;
			case RewardType.coin:
				// The coin doubler doubles the amount, so 5 coins become 10.
				SpecialInvetory.Instance.Add( SpecialInvetory.Instance.CoinItem, count * ( SpecialInvetory.Instance.haveCoinDoubler ? 2 : 1), true );
				break;
			case RewardType.crystal:
				SpecialInvetory.Instance.Add( SpecialInvetory.Instance.DiamondItem, count, true );
				break;
			case RewardType.booster:
				ScreenGuiContainer.Instance.BoosterScreen.addFreeBooster( dataName, count );
				break;
			case RewardType.dust:
				SpecialInvetory.Instance.Add( SpecialInvetory.magicDustName, count, true );
				break;
			case RewardType.food:
				break;
			case RewardType.energy:
				EnergyManagerWithBatteries.Instance.addLives( count );
				EnergyManagerWithBatteries.Instance.saveImmediately();
				break;
			case RewardType.HELMET:
			case RewardType.PICKAXE:
			case RewardType.CLOTHES:
			case RewardType.MAGIC:
			case RewardType.RING:
			case RewardType.LANTERN:
				if ( dialog && InventoryControler.Instance.canAdd( false, null, null ) ||
					( !dialog && InventoryControler.Instance.haveFreeSlot() )	)
				{
					InventoryItemEquipment ie = ResourcesManager.Instance.getEquipmentInCategory((int)rewardType-(int)RewardType.HELMET);
					// count selects the generation quality: 1 gives byFirstCrafting, 2
					// betterSuperior, above 2 forceLegendary, and 0 or less basicItem. The
					// category comes from the type's offset from HELMET.
					EquipmentItemData.EquipmentGenerateType gType = EquipmentItemData.EquipmentGenerateType.basicItem;
					if ( count == 1 )
					{
						gType = EquipmentItemData.EquipmentGenerateType.byFirstCrafting;
					}
					else if ( count == 2 )
					{
						gType = EquipmentItemData.EquipmentGenerateType.betterSuperior;
					}
					else if ( count > 2 )
					{
						gType = EquipmentItemData.EquipmentGenerateType.forceLegendary;
					}
					EquipmentInventory.Instance.Add( ie, gType , true );		
				}
				else
				{
					return false;
				}
				break;
			}
			return true;
		}
		
		public override string ToString ()
		{
			switch ( rewardType )
			{
			case RewardType.item:
				return dataName;
			case RewardType.dust:
				return string.Format( "magic dust {0}", count);
			case RewardType.coin:
				return string.Format( "coins {0}", count );
			case RewardType.crystal:
				return string.Format( "crystals {0}", count );
			case RewardType.booster:
				return string.Format( "booster {0}", ScreenGuiContainer.Instance.BoosterScreen.getIngameNameForBooster( dataName ) );
			case RewardType.food:
				return string.Format( "food - error!!" );
			case RewardType.treasure:
				return string.Format( "treasure containing: {0}", dataName );
			case RewardType.HELMET:
			case RewardType.PICKAXE:
			case RewardType.CLOTHES:
			case RewardType.MAGIC:
			case RewardType.RING:
			case RewardType.LANTERN:
				return string.Format( "equipment {0} quality index {1}", rewardType, count );
			default:
				return " - " + rewardType.ToString();
			}
		}
		
		public string toTypeString ()
		{
			switch ( rewardType )
			{
			case RewardType.item:
				if ( data != null )
				{
					if ( data is InventoryItemIngredient )
					{
						return  ( ( data as InventoryItemIngredient ).itemRarity == 2 ) ? "ingredient - RARE" : "ingredient - common";
					}
				}
				return "ingredient - unknow";
			case RewardType.booster:
				return string.Format( "booster {0}", ScreenGuiContainer.Instance.BoosterScreen.getIngameNameForBooster( dataName ) );
			default:
				return rewardType.ToString();
			}
		}
		
		/// <summary>
		/// Equal when count and type match. dataName is compared only for item, booster and food,
		/// so two 5-coin rewards are equal whatever their names. != is the exact negation, with the
		/// same reference and null handling.
		/// </summary>
		public static bool operator == ( SpinnerItemData a, SpinnerItemData b )
		{
			if ( System.Object.ReferenceEquals( a, b ) )
				return true;
			if ( ((object) a == null) || ((object) b == null) )
				return false;
			return a.count == b.count && a.rewardType == b.rewardType && (a.rewardType != RewardType.item && a.rewardType != RewardType.booster && a.rewardType != RewardType.food || a.dataName == b.dataName);
		}
		
		public static bool operator != ( SpinnerItemData a, SpinnerItemData b )
		{
			if ( System.Object.ReferenceEquals( a, b ) )
				return false;
			if ( ((object) a == null) || ((object) b == null) )
				return true;
			return a.count != b.count || a.rewardType != b.rewardType || (a.rewardType == RewardType.item || a.rewardType == RewardType.booster || a.rewardType == RewardType.food) && a.dataName != b.dataName;
		}
	}
	
	public UISprite sprite;
	
	SpinnerItemData reward;
	SpinnerItemData toReload;
	
	public void startBlick ( float delay = 0 )
	{
		blicking = true;
		// A negative start time holds back the first toggle by delay plus 0.2 seconds.
		time = -delay;
	}
	
	public void stopBlick (  )
	{
		sprite.gameObject.SetActive( true );
		blicking = false;
	}
	
	float baseSize = 90.0f;
	float scale = 1.0f;
	
	float blickTime = 0.2f;
	
	public bool blicking;
	float time;
	
	static List<InventoryItemIngredient> allowedIngredients;
	
	/// <summary>
	/// Toggles the sprite each time time passes 0.2 s. After the sprite turns visible, time
	/// restarts at -0.1, so it stays visible for 0.3 s and hidden for 0.2 s.
	/// </summary>
	void Update () {
		if ( blicking )
		{
			time += Time.deltaTime;
			if ( time > blickTime )
			{
				sprite.gameObject.SetActive( ! sprite.gameObject.activeSelf );
				if ( sprite.gameObject.activeSelf )
					time = -blickTime/2;
				else
					time = 0;
			}
		}
	}
	
	/// <summary>
	/// Creates a reward if none exists, then applies any reload requested before Start. reload
	/// calls stopBlick, so a blink state set before Start is saved and restarted.
	/// </summary>
	void Start ()
	{
		if ( reward == null )
		{
			reward = new SpinnerItemData();
		}
		bool b = blicking;
		reload( toReload );
		toReload = null;
		if ( b )
		{
			startBlick(0);
		}
	}
	
	
	/// <summary>
	/// Height shrinks with distance from y = 0 to suggest a turning drum: d = 90 - |y|/1.5, clamped
	/// to 1..90, and scale.y = scale * sin(pi/2 * d/90). For example, y = 0 gives 1, y = 67.5 gives
	/// about 0.71, and |y| of 133.5 or more gives d = 1 and about 0.017.
	/// </summary>
	public void setPosition ( Vector3 pos )
	{
		transform.localPosition = pos;
		float d = pos.y;

		if ( d < 0 )
			d *= -1;
		d = baseSize - (d / 1.5f );
		if ( d < 1 )
			d = 1;
		if ( d > baseSize )
			d = baseSize;
		Vector3 scal = transform.localScale;
		scal.y = scale * Mathf.Sin( Mathf.PI * 0.5f * d/baseSize );
		transform.localScale = scal;
	}
	
	public SpinnerItemData getReward (  )
	{
		if ( reward == null )
		{
			Debug.Log("Null on get reward!!!");
			reward = new SpinnerItemData();
			reload();
		}
		return reward;
	}
	
	/// <summary>
	/// Cumulative thresholds per row, checked against a roll in 0..99: coin, then booster, then
	/// ingredient, otherwise crystal. Row 0 gives coin 40%, booster 36%, ingredient 10%, crystal
	/// 14%.
	/// </summary>
	public static int[,] getProbability = new int[,]
	{
		{ 40, 76, 86, 100 },
		{ 54, 75, 90, 100 },
		{ 30, 75, 85, 100 }
	};
	
	public Vector3 localPosition {
		get {
			return transform.localPosition;
		}
	}
	
	public static void presetIngredients( bool superspin )
	{
		allowedIngredients = superspin ? MineManager.Instance.lastUnlockedIngredients( 2, 2, 3 ) : MineManager.Instance.lastUnlockedIngredients( 3, 1, 3 );
	}
	
	public static InventoryItemIngredient getRandomIngredient (  )
	{
		// Falls back to the non-superspin pool when no pool has been set or the last one was
		// empty.
		if ( allowedIngredients == null || allowedIngredients.Count < 1 )
			presetIngredients( false );
		return allowedIngredients[Random.Range( 0, allowedIngredients.Count )];
	}
	
	public static SpinnerItemData getRandomItem ( SpinnerItemData data, int getIndex = 0 )
	{
		if ( data == null )
		{
			data = new SpinnerItemData();
		}
		int r = Random.Range (0, 100);
		if (r < getProbability [getIndex, 0]) {
			data.rewardType = SpinnerItemData.RewardType.coin;
			data.setData( null );
		}
		else if (r < getProbability [getIndex, 1]) 
		{
			// setData(null) also clears dataName, so the booster name must be set after it.
			data.setData( null );
			data.rewardType = SpinnerItemData.RewardType.booster;
			// Index 0 is always allowed. Counting goes up through consecutive allowed indices and
			// stops at the first disallowed one; for example, if 1 and 2 are allowed but 3 is not,
			// ea is 3 and one of the first three names is picked.
			int ea = 1;
			for ( int i = 1; i < BoosterSelectScreen.boosteNames.Count && TutorialProgressManager.Instance.isBoosterAllowed(i) ; ++i )
			{
				++ea;
			}
			data.dataName = BoosterSelectScreen.boosteNames[ Random.Range(0, ea) ];
			
		}
		else if (r < getProbability [getIndex, 2])
		{
			data.setData( getRandomIngredient() );
			data.rewardType = SpinnerItemData.RewardType.item;
		}
		else
		{
			data.rewardType = SpinnerItemData.RewardType.crystal;
			data.setData( null );
		}
		// Every rolled reward has a count of 1.
		data.count = 1;
		return data;
	}
	
	/// <summary>
	/// With lastData given, its fields are copied. dataName is set last so the name survives even
	/// when lastData.data is null. Without it, a fresh roll is made from row 0. Either way the
	/// sprite is reloaded and blinking stops.
	/// </summary>
	public void reload ( SpinnerItemData lastData = null )
	{
		if ( reward == null )
		{
			toReload = lastData;
			return;
		}
		if ( lastData != null )
		{
			reward.setData( lastData.data );
			reward.rewardType = lastData.rewardType;
			reward.count = lastData.count;
			reward.dataName = lastData.dataName;
		}
		else
		{
			reward = getRandomItem( reward, 0 );
		}
		FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(sprite, reward.SpriteName, reward.getScale());
		stopBlick ();
	}
}
