/*
 * Keeps the market's online equipment offer in MarketManager.mData.equipmentList in sync with the
 * server. refreshContent runs at most once per 45-second window unless forced, and the updating
 * flag blocks overlapping requests. It sends the current offer's ids grouped by category, clears
 * the local list, and waits for itemsGetCallback. That callback parses the JSON reply into
 * OnlineItemToBuy entries, saves, and raises the MarketManager delegates that MarketScreen listens
 * to. buyItemCallback applies the server's answer to a purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prime31;


public class OnlineMarket
{
	public DateTime lastUpdate;

	public OnlineMarket ( MarketManager useMarket )
	{
		market = useMarket;
		lastUpdate = DateTime.MinValue;
	}

	MarketManager market;

	public static TimeSpan shopRefreshRate = new TimeSpan(0, 0, 45);

	public class OnlineItemToBuy : IComparable
	{
		public string id;
		public int cost;
		public EquipmentItemData item;
		
		/// <summary>
		/// Returns null, which rejects the entry, when the equipment data can't be parsed, the "Id"
		/// is missing or empty, or a string "cost" isn't an integer. A missing "cost" gives 0.
		/// Offered items always start at full durability.
		/// </summary>
		public static OnlineItemToBuy createFromJson ( Dictionary<string, object> dict )
		{
			EquipmentItemData ed = EquipmentItemData.createFromJson( dict, true, false );
			if ( ed == null )
			{
				return null;
			}
			ed.Durability = ed.MaxDurability;
			string s = null;
			if ( dict.ContainsKey("Id") && dict["Id"] is string )
			{
				s = dict["Id"] as string;
			}
			if ( s == null || s.Length < 1 )
			{
				return null;
			}
			int c = 0;
			if ( dict.ContainsKey("cost") && dict["cost"] is string )
			{
				if ( ! int.TryParse( dict["cost"] as string, out c) )
				{
					return null;
				}
			}
			ed.myCost = c;
			return new OnlineItemToBuy(){ cost = c, id = s, item = ed };
		}

		#region IComparable implementation

		/// <summary>
		/// Orders first by the item's own comparison. Ties are broken by cost in descending order,
		/// because the other item's cost is compared to this one.
		/// </summary>
		public int CompareTo (object obj)
		{
			if( obj is OnlineItemToBuy )
			{
				int r = item.CompareTo((obj as OnlineItemToBuy).item);
				if ( r == 0 )
				{
					r = (obj as OnlineItemToBuy).cost.CompareTo(cost);
				}
				return r;
			}
			return -1;
		}

		#endregion
	}

	bool updating;

	public void refreshContent ( bool force )
	{
		if ( !OnlineFeatures.Instance.isOnline )
			return;
		if ( updating )
		{
			return;
		}
		// Passes when more than 45 seconds have gone by since lastUpdate, or when force is set.
		// Because lastUpdate starts at DateTime.MinValue, the first online call always passes.
		if ( lastUpdate.Add( shopRefreshRate ) < DateTime.UtcNow || force)
		{
			// One builder per category, indexed by the item's Category as an int, so categories
			// must map to 0..5. Ids are quoted and comma-separated; for example ids a and b in
			// category 2 give 'a','b'. After the first id the length is already at least 2, so the
			// Length > 1 check adds a comma before every later id.
			List<StringBuilder> list = new List<StringBuilder>(6);
			for( int i =0;i<6;++i)
			{
				list.Add( new StringBuilder() );
			}
			for( int i = 0; i < market.mData.equipmentList.Count; ++i)
			{
				OnlineItemToBuy it = market.mData.equipmentList[i];
				int n = (int)it.item.Category;
				if ( list[n].Length > 1 )
					list[n].Append(",");
				list[n].Append("'");
				list[n].Append( it.id );
				list[n].Append("'");
			}
			// The list is cleared before the reply arrives, so the screen shows no items and the
			// loading message until itemsGetCallback runs.
			market.mData.equipmentList.Clear();
			market.mData.lastEquipmentError = false;
			lastUpdate = DateTime.UtcNow;
			updating = true;
			drawRefresh();
			OnlineFeatures.Instance.askForItems( LevelManager.Instance.CurrentLevel, itemsGetCallback, list );
		}
	}

	void itemsGetCallback ( string s )
	{
		if ( EgameStart.Instance.DebugEnable )
		{
			EgameStart.Instance.debugMsgTri = s;
		}
		// The flag is cleared on every reply, including failure, so a later refreshContent can
		// run.
		updating = false;
		if ( s != null )
		{
			object o = Json.decode( s );
			if ( o is Dictionary<string, object> )
			{
				Dictionary<string, object> ro = ( Dictionary<string, object>) o;
				if ( ro.ContainsKey( "data" ) && ro["data"] is List<object> )
				{
					List<object> list = (List<object>) ro["data"];
					for ( int i = 0; i < list.Count; ++i )
					{
						if ( list[i] is Dictionary<string, object> )
						{
							OnlineItemToBuy eItem = OnlineItemToBuy.createFromJson( (Dictionary<string, object>)list[i] );
							if ( eItem != null )
							{
								market.mData.equipmentList.Add( eItem );
							}
							else
							{
								Debug.LogError( "parse error" );
							}
						}
						else
						{
							Debug.Log( "wrong item in list " + i );
						}
					}
				}
				else
				{
					Debug.Log( "wrong 'data'" );
				}
			}
			else
			{
				Debug.Log("no dict");
			}
			// A parse problem still counts as a completed update: whatever entries parsed are kept
			// and saved, and the next refresh waits the full 45 seconds.
			lastUpdate = DateTime.UtcNow;
			market.saveNow();
			drawItems();
		}
		else
		{
			market.mData.lastEquipmentError = true;
			market.saveNow();
			// On failure lastUpdate is set to now minus 45 seconds plus 15 seconds, so a
			// non-forced refresh is allowed again 15 seconds later instead of 45.
			lastUpdate = DateTime.UtcNow.Subtract( shopRefreshRate ).AddSeconds(15);
			drawError();
		}
	}

	/// <summary>
	/// num is the server's answer. 1 means the purchase went through: coins are paid, the item is
	/// added, and it leaves the offer. 0 means the item was already sold: it is removed locally and
	/// an "item was sold" dialog is shown. Any other value shows a database-failure dialog. The
	/// waiting overlay is hidden in every case.
	/// </summary>
	public void buyItemCallback ( int num, object o )
	{
		if ( o is string )
		{
			string itemId = o as string;
			if ( num == 1 )
			{
				int i = market.mData.equipmentList.FindIndex( item => { return item.id == itemId; } );
				if ( i >= 0 )
				{
					EquipmentItemData it = market.mData.equipmentList[i].item;
					SpecialInvetory.Instance.Remove( SpecialInvetory.Instance.CoinItem, market.mData.equipmentList[i].cost, true );
					EquipmentInventory.Instance.Add( it, true );
					market.mData.anyBougtEquipment = true;
					market.mData.equipmentList.RemoveAt( i );
					market.saveNow();
					drawItems();
					
					TrophyManager.Instance.checkTrophy( 40 );
					BigDialog.instance.showBoughtDialog( it );
					
					ParticlesPlayer.particlePlayer.playBuySound();
				}
				else
				{
					Debug.LogError( "TRY BUY UNKNOW ITEM!" );
					DialogGui.Instance.showTextAndOneButtons( Language.Get("OOPS"), false, Language.Get("item_was_sold"), Language.Get("OK_NEXT_TIME"), true, null, null, false, 0, false );
				}
			}
			else if ( num == 0 )
			{
				int i = market.mData.equipmentList.FindIndex( item => { return item.id == itemId; } );
				if ( i >= 0 )
				{
					market.mData.equipmentList.RemoveAt( i );
					drawItems();
				}
				else
				{
					Debug.LogError( "TRY BUY UNKNOW SOLD ITEM!" );
				}
				DialogGui.Instance.showTextAndOneButtons( Language.Get("OOPS"), false, Language.Get("item_was_sold"), Language.Get("OK_NEXT_TIME"), true, null, null, false, 0, false );
			}
			else
			{
				DialogGui.Instance.showTextAndOneButtons( Language.Get("OOPS"), false, Language.Get("db_failed"), Language.Get("OK"), false, null, null, false, 0, false );
			}
		}
		else
		{
			Debug.LogError( "ID no string! " + o.GetType().ToString() );
		}
		market.waitingOverlay.SetActive( false );
	}

	/// <summary>
	/// Sends a message flagged true, which MarketScreen treats as the error/notice state that makes
	/// marketMessage visible.
	/// </summary>
	void drawRefresh ()
	{
		if ( market.changeMessage != null )
		{
			market.changeMessage( true, Language.Get( "LOADING_MARKET" ) );
		}
	}

	void drawError ()
	{
		if ( market.changeMessage != null )
		{
			market.changeMessage( true, Language.Get( "FAILED_MARKET" ) );
		}
	}

	/// <summary>
	/// Tells listeners to rebuild the offer, then sends a message flagged false so MarketScreen
	/// hides marketMessage.
	/// </summary>
	void drawItems ()
	{
		if ( market.marketOfferChanged != null )
		{
			market.marketOfferChanged();
		}
		if ( market.changeMessage != null )
		{
			market.changeMessage( false, "OK" );
		}
	}
}
