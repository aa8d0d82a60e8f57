/*
 * A Unity component that links the game to the Android activity, to the CmBillingAndroid billing
 * SDK and to Umeng analytics. Start gets the current activity into jaro, starts Umeng with the
 * activity's channel name, and fills chargeMap (prefixed product id to CHARGEID) and AliasCodeMiGu
 * (CHARGEID to billing code). charge sends a purchase to CmBillingAndroid when getChannelType
 * returns 1, and otherwise to the activity's "charge" method. Billing results reach
 * OnBillingResult, chargeSuccess or chargeFail, which raise the static purchase events. The static
 * upload helpers forward level, shop and payment events to Umeng.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class EgameStart : MonoBehaviour {

	public bool DebugEnable;
	public bool NoDebugMsg = true;
	public bool ExchangeInput = true;

	string debugMsg = "Debug MSG";
	public string debugMsgSec = string.Empty;
	public string debugMsgTri = string.Empty;
	public string debugMsgFor = string.Empty;


	int trapType;
	public int levelBegin;
	public int range;

	/// <summary>
	/// Keys are InAppPrefix plus a product suffix, and the map is filled only in Start. Before
	/// Start, the string overload of charge throws KeyNotFoundException and the upload methods
	/// report nothing.
	/// </summary>
	public Dictionary<string , CHARGEID > chargeMap = new Dictionary<string, CHARGEID>();


	/// <summary>
	/// Read once when the component is created, so the keys built from it in Start use this value.
	/// </summary>
	private string InAppPrefix = IAPManager.GetInstance().InAppPrefix;



	/// <summary>
	/// Keys here have no InAppPrefix and are matched directly against InAppDescription.id in
	/// uploadShopEvent. Values are Umeng event names.
	/// </summary>
	public static Dictionary<string, string> shopEventList = new Dictionary<string, string> {
		{".crystals1", "Click_Diamond1"},
		{".crystals2", "Click_Diamond2"},
		{".crystals3", "Click_Diamond3"},
		{".crystals4", "Click_Diamond4"},
		{".crystals5", "Click_Diamond5"},
		{".crystals6", "Click_Diamond6"},

		{".coins1", "Click_Gold1"},
		{".coins2", "Click_Gold2"},
		{".coins3", "Click_Gold3"},
		{".coins4", "Click_Gold4"},
		{".coins5", "Click_Gold5"},
		{".coins6", "Click_Gold6"},

		{".regularpack1", "Click_Package1"},
		{".regularpack2", "Click_Package2"},
		{".regularpack3", "Click_Package3"},
		{".regularpack4", "Click_Package4"},
		{"..regularCrystals", "Click_Package5"},

        {"..CrystalChest", "Click_Box1"},
		{"..GoldenChest", "Click_Box2"},
		{"..SilverChest", "Click_Box3"},
		{"..BronzeChest", "Click_Box4"},
		{"..WoodenChest", "Click_Box5"}

	};


	/// <summary>
	/// Set in Start. getTrapType, getChannelType, charge and exitGame all call through it, so they
	/// fail if used before Start.
	/// </summary>
	AndroidJavaObject jaro;  
	public int  getTrapType()
	{
		trapType = jaro.Call<int>("getTrapType");
		return trapType;
	}
	public int  getChannelType()
	{		
		int type = 1;
		type = jaro.Call<int>("getChannelType");
		return type;
	}

	/// <summary>
	/// A message that is not an integer makes int.Parse throw FormatException.
	/// </summary>
	public void openTrap(string msg)
	{
		trapType = int.Parse (msg);
	}



	/// <summary>
	/// Returns true every range levels, starting at levelBegin. With levelBegin 3 and range 5,
	/// levels 3, 8 and 13 pass and level 2 (t = -1) fails. A range of 0 or less turns the check
	/// off.
	/// </summary>
	public bool checkTrapEnable(int curLevel)
	{   
		int t = curLevel - levelBegin;
	

	    if ( range > 0 && t >=0 && t % range == 0 )
			return true;
		

		return false;
	}





	/*TOOL'S*/
	private static EgameStart _instance = null;
	/// <summary>
	/// Looks up the scene object on first use and caches it. If there is none, it stays null, and
	/// uploadUserLevel and uploadLevel(int) then throw.
	/// </summary>
	public static EgameStart Instance
	{
		get     
		{
			if (_instance == null)    
			{
				_instance = FindObjectOfType(typeof(EgameStart))    
					as EgameStart;        
			}
			return _instance;    
		}    

		private set
		{
			_instance = value;    
		}   
	}

	public static System.Action<string> purchaseSucceededEvent = null;
	public static System.Action<string> purchaseFailedEvent = null;

	private bool _showShopFlag;
	public bool showShopFlag
	{
		get
		{
			return this._showShopFlag;
		}
		set
		{
			this._showShopFlag = value;
		}
	}







	// GA
	public void uploadChargeEvent(string cost, string id)
	{
		if (cost == string.Empty)
			return;

		float price = float.Parse( cost );
	
		// The caller passes the suffix without the prefix. Unknown ids are dropped silently. The
		// CHARGEID number is sent as the item id with quantity 1.
		if ( chargeMap.ContainsKey( InAppPrefix+id ) )
			Umeng.GA.Pay(price , Umeng.GA.PaySource.AppStore , ( (int)chargeMap[InAppPrefix+id] ).ToString() , 1 , price);
	}

	/// <summary>
	/// An empty cost skips the report. A cost that is not a number makes float.Parse throw.
	/// </summary>
	public void uploadChargeEvent(string cost, CHARGEID id)
	{
		if (cost == string.Empty)
			return;
		
		float price = float.Parse( cost );
		
		Umeng.GA.Pay(price , Umeng.GA.PaySource.AppStore , ((int)id).ToString() , 1 , price);
	}

	public void uploadBuyEvent(string cost, string id)
	{
		if (cost == string.Empty)
			return;
		
		float price = float.Parse( cost );
		
		// Same lookup as uploadChargeEvent, but records an item buy instead of a payment.
		if ( chargeMap.ContainsKey( InAppPrefix+id ) )
			Umeng.GA.Buy( ( (int)chargeMap[InAppPrefix+id] ).ToString() , 1 , price) ;
	}

	public void uploadBuyEvent(string cost, CHARGEID id)
	{
		if (cost == string.Empty)
			return;
		
		float price = float.Parse( cost );
				
		Umeng.GA.Buy( ( (int)id ).ToString() , 1 , price);
	}


	public static void uploadShopEvent(InAppDescription desc)
	{
		if(shopEventList.ContainsKey(desc.id))
		{

			uploadEvent(shopEventList[desc.id]);
		}

	}


	// youmeng
	public static void uploadEvent(string eventID)
	{
		Umeng.Analytics.Event (eventID);
	}

	public static void uploadUserLevel(int level)
	{
		Umeng.GA.SetUserLevel (level);
		if(EgameStart.Instance.DebugEnable){
			EgameStart.Instance.debugMsgSec = "uploadUserLevel:"+level;
			}
	}


	public static void uploadLevel(string level)
	{
		Umeng.GA.StartLevel (level);
		
	}



	/// <summary>
	/// Levels below 2 are raised by one, so 0 reports "1" while 1 and 2 both report "2". NONE is
	/// handled the same way as START.
	/// </summary>
	public static void uploadLevel(int level , GAMESTATE state= GAMESTATE.NONE)
	{
		level = level+(level<2?1:0);
		Instance.debugMsgFor = level.ToString();
		
		switch (state) 
		{

		case GAMESTATE.NONE:
        case GAMESTATE.START:
			    Umeng.GA.StartLevel( level.ToString() );
			break;
		case GAMESTATE.FINISH:
			Umeng.GA.FinishLevel( level.ToString() );
			break;
		case GAMESTATE.FAIL:
			Umeng.GA.FailLevel( level.ToString() );
			break;
		}

	
	}


	/// <summary>
	/// The activity must be fetched before getChannelType, which calls through jaro.
	/// </summary>
	void Start () {


		string channel = "CT";
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");    //获取Android的运行环境  
		jaro = jc.GetStatic<AndroidJavaObject>("currentActivity");      //获取Android中的“Activity”  
		channel = jaro.Call<string>("getChannelName");
		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", channel);
		Umeng.Analytics.SetLogEnabled(DebugEnable);

		// Channel type 1 selects the CmBillingAndroid path, so only that path is initialized here.
		if (getChannelType() == 1)
			CmBillingAndroid.Instance.InitializeApp ();
		/*MAP*/
		chargeMap.Add(InAppPrefix+".coins1", CHARGEID.BUYGOLD_S);
		chargeMap.Add(InAppPrefix+".coins2", CHARGEID.BUYGOLD_M);
		chargeMap.Add(InAppPrefix+".coins3", CHARGEID.BUYGOLD_L);
		chargeMap.Add(InAppPrefix+".coins4", CHARGEID.BUYGOLD_XL);
		chargeMap.Add(InAppPrefix+".coins5", CHARGEID.BUYGOLD_XXL);

		chargeMap.Add(InAppPrefix+".coinsdoubler", CHARGEID.DOUBLEGOLD);

		chargeMap.Add(InAppPrefix+".crystals1", CHARGEID.BUYGEMS_S);
		chargeMap.Add(InAppPrefix+".crystals2", CHARGEID.BUYGEMS_M);
		chargeMap.Add(InAppPrefix+".crystals3", CHARGEID.BUYGEMS_L);
		chargeMap.Add(InAppPrefix+".crystals4", CHARGEID.BUYGEMS_XL);
		chargeMap.Add(InAppPrefix+".crystals5", CHARGEID.BUYGEMS_XXL);

		chargeMap.Add(InAppPrefix+".regularpack1", CHARGEID.ITEMS_BOX);
		chargeMap.Add(InAppPrefix+".regularpack2", CHARGEID.ENCHANT_PACK);
		chargeMap.Add(InAppPrefix+".regularpack3", CHARGEID.EQUIPACK_RARE);
		chargeMap.Add(InAppPrefix+".regularpack4", CHARGEID.EQUIPACK_LEG);
		chargeMap.Add(InAppPrefix+".limitedoffer1", CHARGEID.SUPER_PACK);

		chargeMap.Add(InAppPrefix+".limitedoffer2", CHARGEID.LIMIT_PACK_B);
        chargeMap.Add(InAppPrefix+".energyadd", CHARGEID.ENERGYPLUS);



		// AliasCodeMiGu is static, so a second instance running Start would hit duplicate keys and
		// Add would throw ArgumentException. REVIVE has a code here but no chargeMap entry.
		AliasCodeMiGu.Add(CHARGEID.BUYGOLD_S , "001"); //金币
		AliasCodeMiGu.Add(CHARGEID.BUYGOLD_M , "002");
		AliasCodeMiGu.Add(CHARGEID.BUYGOLD_L , "003");
		AliasCodeMiGu.Add(CHARGEID.BUYGOLD_XL , "004");
		AliasCodeMiGu.Add(CHARGEID.BUYGOLD_XXL , "005");

		AliasCodeMiGu.Add(CHARGEID.DOUBLEGOLD , "006"); //双倍金币

		AliasCodeMiGu.Add(CHARGEID.BUYGEMS_S , "007"); //钻石
		AliasCodeMiGu.Add(CHARGEID.BUYGEMS_M , "008");
		AliasCodeMiGu.Add(CHARGEID.BUYGEMS_L , "009");
		AliasCodeMiGu.Add(CHARGEID.BUYGEMS_XL , "010");
		AliasCodeMiGu.Add(CHARGEID.BUYGEMS_XXL , "011");

		AliasCodeMiGu.Add(CHARGEID.ENERGYPLUS , "012"); //体力

		AliasCodeMiGu.Add(CHARGEID.EQUIPACK_LEG , "013");//装备
		AliasCodeMiGu.Add(CHARGEID.EQUIPACK_RARE , "014");

		AliasCodeMiGu.Add(CHARGEID.ITEMS_BOX , "015"); //道具

		AliasCodeMiGu.Add(CHARGEID.LIMIT_PACK_B , "016"); //限时礼包
		AliasCodeMiGu.Add(CHARGEID.ENCHANT_PACK , "017");
		AliasCodeMiGu.Add(CHARGEID.SUPER_PACK , "018");

		AliasCodeMiGu.Add(CHARGEID.REVIVE , "019"); //复活
	}


	public static Dictionary<CHARGEID, string> AliasCodeMiGu = new Dictionary<CHARGEID, string>();

	public enum CHARGETYPE
	{
 	 SMS,
	 OTHER,
}

	public enum CHARGEID
	{
		BUYGAME_NOUSE = 1,
		BUYGOLD_S = 2,
		DOUBLE_NOUSE = 3,
		BUYGOLD_S_NOUSE = 4,
		ENERGY_NOUSE = 5,
		SP_BOX_NOUSE = 6,
		REVIVE_NOUSE = 7,
		
		BUYGOLD_M = 8,
		BUYGOLD_L = 9,
		BUYGOLD_XL = 10,
		BUYGOLD_XXL = 11,
		DOUBLEGOLD = 12,
		BUYGEMS_S = 13,
		BUYGEMS_M = 14,

		BUYGEMS_L = 15,
		BUYGEMS_XL = 16,
		BUYGEMS_XXL = 17,
		ENERGYPLUS = 18,
		EQUIPACK_LEG = 19,
		EQUIPACK_RARE = 20,
		ITEMS_BOX = 21,
		LIMIT_PACK_A = 22,
		LIMIT_PACK_B = 23,
		ENCHANT_PACK = 24,
		SUPER_PACK = 25,
		REVIVE = 26

	}

	public enum GAMESTATE
	{
		NONE,
		START,
		FAIL,
		FINISH
	}




	/// <summary>
	/// With DebugEnable set, no payment is made and chargeSuccess gets the numeric id at once. On
	/// channel 1, an id with no alias code, such as LIMIT_PACK_A, throws KeyNotFoundException.
	/// </summary>
	public void charge(CHARGEID id , CHARGETYPE type)
	{
			object[] arg = new object[2];
			arg[0] = (int)id;
			arg[1] = (int)type;

			if (arg[0] != null) {

				if (DebugEnable) {       
						debugMsg = "charge CHARGEID = " + id;
						chargeSuccess (arg[0].ToString());
						return;
				}

			if(getChannelType() == 1)
			{
				// Names OnBillingResult, defined below, as the result handler.
				CmBillingAndroid.Instance.DoBilling(true,true,AliasCodeMiGu[id],string.Empty,"Egame","OnBillingResult");
			}
			else
			{
					    	jaro.Call ("charge", arg);
			}

						}
	}


	/// <summary>
	/// The result is split on '|'. Field 0 is the billing code and field 1 is the status: "1" means
	/// success, "2" failure and "3" cancel ("取消"). Other statuses are ignored, and input without
	/// '|' throws IndexOutOfRangeException.
	/// </summary>
	void OnBillingResult(string result)
	{
		Debug.Log("....................BillingResult="+result);
		string[] resultStrs = result.Split(new char[] { '|' });
		if("3" == resultStrs[1])
		{
			chargeFail("取消");
		}
		else if("1" == resultStrs[1])
		{
			string id =  resultStrs[0];
			// Maps the billing code back to its CHARGEID by linear search, so "007|1" becomes
			// BUYGEMS_S and calls chargeSuccess("13").
			foreach(KeyValuePair<CHARGEID,string> kvp in AliasCodeMiGu)  
			{  
				if(string.Compare(id,kvp.Value)==0)
				{
					chargeSuccess(((int)kvp.Key).ToString());
				}
			} 
		}
		else if("2" == resultStrs[1])
		{
			chargeFail("失败");
		}
	}



	/// <summary>
	/// The id must already include InAppPrefix, because chargeMap is indexed with it directly.
	/// </summary>
	public void charge(string id , CHARGETYPE type)
		{
			object[] arg = new object[2];
			arg[0] = ( int )chargeMap[id];
			arg[1] = (int)type;
				if (arg[0] != null) {
		
					if (DebugEnable) {       
							debugMsg = "charge " + id;
							chargeSuccess (arg[0].ToString());
							return;
					}
		
				if(getChannelType() == 1)
				{
					CmBillingAndroid.Instance.DoBilling(true,true,AliasCodeMiGu[chargeMap[id]],string.Empty,"Egame","OnBillingResult");
				}
				else
				{
						jaro.Call ("charge", arg);
				}
							}
		}




		/// <summary>
		/// msg is the decimal CHARGEID. Nothing happens unless a success listener is subscribed.
		/// </summary>
		public void chargeSuccess(string msg)
		{
				if (purchaseSucceededEvent != null) {
						CHARGEID id = (CHARGEID)(int.Parse (msg));
			switch (id) {
			// REVIVE is reported at a fixed 2.00 and handed straight to Miner, because it has no
			// chargeMap key to pass to listeners.
			case CHARGEID.REVIVE:
				uploadChargeEvent("2.00" , CHARGEID.REVIVE );
				uploadBuyEvent("2.00" , CHARGEID.REVIVE );
				Miner.Instance.purchasesRevive ();
				break;
			default:
						// Reverse-searches chargeMap and raises the event once per matching key.
						// For example, "13" yields InAppPrefix + ".crystals1".
						foreach (KeyValuePair<string, CHARGEID> item in chargeMap) {

								if (item.Value == id) {
									purchaseSucceededEvent (  item.Key );

									if (DebugEnable) {
											debugMsg = "Purchase " + item.Key + " Succeeded, CHARGEID = " + item.Value;
									}
								}
						}
				break;
						}
				}
		}






	/// <summary>
	/// Raised only when a failure listener is subscribed. OnBillingResult passes "取消" for a cancel
	/// and "失败" for a failure.
	/// </summary>
	public void chargeFail(string msg )
	{
		if (purchaseFailedEvent != null) {

				purchaseFailedEvent ( msg );
				if (DebugEnable) {       
						debugMsg = "Purchase Failed " + msg;
				}
		
		}

	}

	/// <summary>
	/// The exit goes through the same channel choice as charge.
	/// </summary>
	public void exitGame()
	{
		
		if(getChannelType() == 1)
		{
			CmBillingAndroid.Instance.ExitWithUI();
		}
		else
		{
				jaro.Call ("exitGame");
		}





	}

	/// <summary>
	/// Shown only when DebugEnable is set and NoDebugMsg is cleared. The four debug strings are
	/// stacked 80 pixels apart, followed by the online flag.
	/// </summary>
	void OnGUI()
	{
		if (DebugEnable && !NoDebugMsg) {
			GUI.Label (new Rect (10, 10, 720, 80), "1:" + debugMsg);		
			GUI.Label (new Rect (10, 90, 720, 80), "2:" + debugMsgSec);
			GUI.Label (new Rect (10, 170, 720, 80), "3:" + debugMsgTri);
			GUI.Label (new Rect (10, 250, 720, 80), "4:" + debugMsgFor);
		    GUI.Label (new Rect (10, 330, 720, 80), "5:" + InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline.ToString());
			}
	}

	void Update()
	{
		
	}
}
