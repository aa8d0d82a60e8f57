/*
 * Drives a vertically scrolling mine map screen whose pooled pieces are spawned only near the
 * visible part of the drag panel. checkPositions is the core pass: it frees environment sprites,
 * mine gates, mines and event mines that scroll out of view and creates those that scroll in,
 * keyed by fixed coordinate tables. checkDownIcons keeps the collectible coins and the row of
 * shortcut icons in step with the saved mine and offer state. Update runs an integer-coded
 * animation sequence through animStep: stars on the played mine, the miner head flying to the next
 * mine, mine gates exploding open, then an optional auto-play. Event subscriptions made in
 * ShowStarted are removed in HideStarted, and pooled pieces are freed in HideFinished.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MinemapSetter : Gui {
	/// <summary>
	/// Serialized description of one kind of map decoration: one sprite drawn at several positions.
	/// item runs parallel to positions and holds the pooled instance for each spot, or null when it
	/// is off-screen. ySize is the sprite height, used as the visibility margin.
	/// </summary>
	[Serializable]
	public class EnviromentDef {
		public string spriteName;
		public List<Vector3> positions;
		public List<MineMapEnviroment> item;
		public float ySize;
	}

	public static string[] mineSpriteNames = new string[]{"menu-map-mine","menu-map-mine-special","menu-map-winter-mine","menu-map-winter-mine-special","menu-map-alice-mine","menu-map-alice-mine-special","menu-map-steam-mine","menu-map-steam-mine-special"};

	/// <summary>
	/// Set in init, which runs from Awake, so it is null until then; it is the parent for every
	/// spawned map piece.
	/// </summary>
	private Transform cachedTransform;

	/// <summary>
	/// Candidate spots for the single slot machine object; checkPositions moves it to whichever
	/// entry's y is nearest the view centre.
	/// </summary>
	public static Vector3[] slotmachinePos=new Vector3[] {
		new Vector3(-170.0f,-4270.0f,0),
		new Vector3(-161.0f,-9063.0f,0),
		new Vector3(-52.0f,-19150.0f,0),
		new Vector3(-2.0f,-25158.0f,0)
	};
	public GameObject fakeButton;
	public UIDraggablePanel dragPanel;
	public MineMapEnviroment prefab;
	public MineGate mineGatePrefab;
	public Transform eventMineParent;
	public EventMineIco eventMinesIcoPrefab;
	/// <summary>
	/// Shortcut icons along the bottom, reused in order by checkDownIcons; extra nodes are freed
	/// from the tail.
	/// </summary>
	public LinkedList<EventMineIco> downIcoList=new LinkedList<EventMineIco>();

	public GameObject slotmachineIco;
	public Transform slotmachineTransform;

	/// <summary>
	/// Decorations are laid out in the inspector; init sizes each item list to its positions with
	/// nulls.
	/// </summary>
	public List<EnviromentDef> enviromentDefs;
	/// <summary>
	/// Map coordinates of regular mines, indexed by DataForMine.mineIndex, so mines[i] and this
	/// table share indices. y falls as the map goes down, from about -380 to -29425.
	/// </summary>
	public static Vector3[] minePositions=new Vector3[] {
		new Vector3(-245,-380,0),	//0  main grass
		new Vector3( 195 , -742 ,0),			//1  1st 1. full
		new Vector3( 285,-6905,0),			//2  2nd 2. winter
		new Vector3(-325,-1176 ,0),			//3  1st 2. v sade		
		new Vector3( 275,-1556,0),			//4  1st 3.
		new Vector3(-347 , -1742,0),		//5  1st 4. 
		new Vector3(100,-2184,0),			//6  1st 5. 
		new Vector3(-368,-2567 ,0),			//7  1st 6. v sade		
		new Vector3( 266,-2960),			//8  1st 7.
		new Vector3(-264,-3332),			//9  1st 8. 
		new Vector3( 320,-3633),			//10 1st 9. 
		new Vector3( -246,-3985),			//11 1st 10. 
		new Vector3( 324 , -4299),			//12 2nd 1.
		new Vector3( -225 , -4620),		//13 2nd 2. 
		new Vector3( 380,  -5025),			//14 2nd 3. 
		new Vector3( -280 , -5365),		//15 2nd 4. 
		new Vector3( 215 , -5715),			//16 2nd 5. 
		new Vector3( -315 , -6095),		//17 2nd 6. 
		new Vector3( 280,  -6400),			//18 2nd 7. 
		new Vector3( -290 , -6890),		//19 2nd 8. 
		new Vector3( 185 ,  -7395),			//20 2nd 9. 
		new Vector3( -347 , -8072),			//21 2nd 10.
		new Vector3( 321 , -8400),			//22 3rd 1.
		new Vector3( -264 ,  -8770),		//23 3rd 2. 
		new Vector3( 262,  -9057),			//24 3rd 3. 
		new Vector3( -400,  -9332),			//25 3rd 4. 
		new Vector3( 217 , -9620),			//26 3rd 5. 
		new Vector3( -340, -15095),			//27 ahoj jsem event.
		new Vector3( -258 , -10275),		//28 3rd 6. 
		new Vector3( 375 , -10604),			//29 3rd 7. 
		new Vector3( -306 , -10900),		//30 3rd 8. 
		new Vector3( 364 , -11305),			//31 3rd 9. 
		new Vector3( -224 , -11620),		//32 3rd 10. 

		new Vector3( 217,  -12130 ),		//33 4th 1. 
		new Vector3( -305,  -12370),		//34 4th 2. 
		new Vector3( 330,  -12655),			//35 4th 3. 
		new Vector3( -300,  -13000 ),		//36 4th 4. 
		new Vector3( 360,  -13200 ),		//37 4th 5. 
		new Vector3( -285,  -13665 ),		//38 4th 6.
		new Vector3( 260,  -14015 ),		//39 4th 7. 
		new Vector3( -275,  -14325 ),		//40 4th 8. 
		new Vector3( 120,  -14750 ),		//41 4th 9. 
		new Vector3( 35,  -15780 ),			//42 4th 10. 

		new Vector3( -340,  -16175 ),		//43 5th 1. 
		new Vector3( 380 ,  -16300 ),		//44 5th 2. 
		new Vector3( -210 ,  -16645 ),		//45 5th 3.
		new Vector3( 345 ,  -16955 ),		//46 5th 4. 
		new Vector3( -330,  -17190 ),		//47 5th 5. 
		new Vector3( 440 ,  -17420 ),		//48 5th 6. 
		new Vector3( -260 ,  -17713 ),		//49 5th 7. 
		new Vector3( 370 ,  -18000 ),		//50 5th 8. 
		new Vector3( -345 ,  -18255 ),		//51 5th 9. 
		new Vector3( -425, -21450 ),		//52 5th 10. 

		new Vector3( -270 ,  -18850 ),		//53 6th 1. 
		new Vector3( 375 ,  -19165 ),		//54 6th 2. 
		new Vector3( -365 , -19330 ),		//55 6th 3. 
		new Vector3( 400 ,  -19680 ),		//56 6th 4. 
		new Vector3( -285,  -19813 ),		//57 6th 5. 
		new Vector3( 355,  -20205 ),		//58 6th 6. 
		new Vector3( -390,  -20310 ),		//59 6th 7. 
		new Vector3( 365,  -20670 ),		//60 6th 8. 
		new Vector3( -365,  -20995 ),		//61 6th 9. 
		new Vector3( 88 , -21600 ),			//62 6th 10. 

		new Vector3( 295, -22540 ),			//63 7th 1. 
		new Vector3( -300, -22700 ),		//64 7th 2. 
		new Vector3( 435,  -22930 ),		//65 7th 3.
		new Vector3( -230, -23280 ),		//66 7th 4. 
		new Vector3( 426,  -23710 ),		//67 7th 5. 
		new Vector3( -260, -24060 ),		//68 7th 6. 
		new Vector3( 380,  -24470 ),		//69 7th 7. 
		new Vector3( -215,  -24770 ),		//70 7th 8. 
		new Vector3( 390,  -25135 ),		//71 7th 9. 
		new Vector3( -300,  -25465 ),		//72 7th 10. 

		new Vector3( 370,  -25820 ),		//73 8th 1. 
		new Vector3( -250, -26290 ),		//74 8th 2. 
		new Vector3( 380, -26530  ),		//75 8th 3. 
		new Vector3( -350,  -27010 ),		//76 8th 4. 
		new Vector3( 420,  -27235 ),		//77 8th 5. 
		new Vector3( -350,  -27715 ),		//78 8th 6. 
		new Vector3( 350 ,  -28000 ),		//79 8th 7. 
		new Vector3( -200, -28370 ),		//80 8th 8. 
		new Vector3( 365 , -28745),			//81 8th 9. 
		new Vector3( -355,  -29150 ),		//82 8th 10. 
		new Vector3( 420,  -29425 )			//83 8th 11. 
	};

	/// <summary>
	/// Only element 0 is assigned in the scene; init clones it into slots 1 and 2 before the stars
	/// are shown on a mine.
	/// </summary>
	public Transform[] stars=new Transform[3] ;

	public GameObject[] minePartShadow;

	public Transform rewardVideoButton;
	public UISprite rewardVideoSprite;

	/// <summary>
	/// Set at the end of ShowStarted and cleared in HideStarted, so the static hook only reaches a
	/// map that is on screen.
	/// </summary>
	private static MinemapSetter showedInstance;

	/// <summary>
	/// Static hook for other code: refreshes coins and bottom icons only if a map instance is
	/// registered and showing, and otherwise does nothing.
	/// </summary>
	public static void anyPotentialChange() {
		if(showedInstance!=null && showedInstance.IsShowed) {
			showedInstance.checkDownIcons();
		}
	}

	public CoinInMineMap coinPrefab;
	public List<CoinInMineMap> coins=new List<CoinInMineMap>();
	public Transform fastAccesParent;
	public GameObject dailyRewardButton;
	public ShowHideItem dailyRewardBadge;
	public GameObject limitedOfferButton;
	public UILabelTime limitedOfferTime;

	public MineItem minePrefab;
	public List<MineItem> mines;

	/// <summary>
	/// Subscriptions made here stay for the object's lifetime, unlike the ones added in
	/// ShowStarted. Every drag movement re-runs the visibility pass without forcing a refresh of
	/// mines that are already present.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		dragPanel.onMovePerformed+=checkPositionActionHandler;
		init();
		// Every mine data change goes to changeMineData, which checks IsShowed itself before doing
		// any work.
		InGameSerializedSingleton<MineManager>.Instance.dataChanged+=changeMineData;
		UIEventListener.Get(dailyRewardButton).onClick+=(GameObject go) => {
			ScreenGuiContainer.Instance.MainScreenInstance.dailyRewardScreen.Show();
		};
		UIEventListener.Get(limitedOfferButton).onClick+=(GameObject go) => {
			ScreenGuiContainer.Instance.inappShop.showShop(ShopControler.ShopType.Pack);
		};
	}

	/// <summary>
	/// Callback handed to the dialog in rewardVideoShow; it hides the map button before asking the
	/// shop to show the offer ad.
	/// </summary>
	void videoShowed(object o) {
		rewardVideoButton.gameObject.SetActive(false);
		FunSingleton<ShopControler>.Instance.showAds(ShopControler.AdType.Offer);
	}

	/// <summary>
	/// Clicking the reward video button first shows a confirmation dialog with the reward; the ad
	/// plays only through videoShowed.
	/// </summary>
	void rewardVideoShow(GameObject go) {
		DialogGui.Instance.showWithItemDialog(FunSingleton<ShopControler>.Instance.mapAdReward,
			Language.Get("OFFER_FOR_YOU"),
			Language.Get("watch_to_gain"),
			Language.Get("WATCH VIDEO"),
			videoShowed);
	}

	bool inicialized;
	/// <summary>
	/// One-time setup guarded by inicialized, called from both Awake and ShowStarted; on the second
	/// call it does nothing.
	/// </summary>
	void init () {
		if(!inicialized) {
			UIEventListener.Get(rewardVideoButton.gameObject).onClick=rewardVideoShow;
			// Clones star 0 into slots 1 and 2 with the same parent, scale and position, raising
			// each clone's sprite depth by its index (+1, +2) so the three stars draw in a fixed
			// order.
			for(int i=1;i<3;i++) {
				stars[i]=Instantiate(stars[0]);
				stars[i].parent=stars[0].parent;
				stars[i].localScale=stars[0].localScale;
				stars[i].localPosition=stars[0].localPosition;
				stars[i].GetComponent<UISprite>().depth+=i;
			}
			cachedTransform=transform;
			inicialized=true;
			// Fills each decoration's item list with nulls so that item[j] can be indexed in
			// checkPositions before anything is spawned.
			for(int i=0;i<enviromentDefs.Count;i++) {
				enviromentDefs[i].item=new List<MineMapEnviroment>(enviromentDefs[i].positions.Count);
				for(int j=0;j<enviromentDefs[i].positions.Count;j++) {
					enviromentDefs[i].item.Add(null);
				}
				// Only the sprite height is kept; the visibility test in checkPositions uses it as
				// the margin above and below each spot.
				enviromentDefs[i].ySize=FunSingleton<NGUIManager>.Instance.getSizeForSpriteName(enviromentDefs[i].spriteName).y;
			}
			// mines gets one null slot per known mine reference, and it is filled lazily as those
			// mines scroll into view.
			List<DataForMine> allMines=FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
			mines=new List<MineItem>(allMines.Count);
			for(int i=0;i<allMines.Count;i++) {
				mines.Add(null);
			}
			// One slot per gate coordinate (three), all null until a gate is visible and allowed.
			mineGates=new List<MineGate>(mineGatePositions.Length);
			for(int i=0;i<mineGatePositions.Length;i++) {
				mineGates.Add(null);

			}
			// linePoints starts out pointing at the predefined control points; the same array is
			// then used to build the spline.
			linePoints=predefinedLinePoints;
			// Builds the dotted path line: a VectorLine with 421 points drawn in layer 10, filled
			// by a 420-segment spline through the control points (420 segments need 421 points).
			// It is then parented to the map at z=1 with unit scale so it scrolls with the pieces.
			Vectrosity.VectorLine.vectorLayer=10; 			Vectrosity.VectorLine.vectorLayer3D=10; 			mineLine=new Vectrosity.VectorLine("mineLine", new Vector3[421], new Color(0.2f,0.2f,0.2f,0.2f), lineMaterial, 2600, Vectrosity.LineType.Continuous,Vectrosity.Joins.Weld); mineLine.MakeSpline(linePoints,420, false); 			mineLine.SetTextureScale(1.8f); 			GameObject go=mineLine.vectorObject; 			Transform tran=go.transform; 			tran.parent=cachedTransform; 			tran.localScale=Vector3.one; 			tran.localPosition=new Vector3(0,0,1);
			mineLine.Draw3D();
		}
	}

	/// <summary>
	/// Four slots for event mines, parallel to eventMinePos and to MineManager.getEventMine(0..3).
	/// </summary>
	public List<MineItem> eventMine=new List<MineItem> {null,null,null,null};

	/// <summary>
	/// Map coordinates of event mines. Event DataForMine objects carry negative mineIndex values
	/// that map here as -1-(mineIndex+99990); for example, -99991 gives 0 and -99992 gives 1.
	/// </summary>
	Vector3[] eventMinePos=new Vector3[] {
		new Vector3(340,-1132,0),	//zero world park
		new Vector3(465,-10095,0),	//first world ling
		new Vector3(380,-18615,0),	//second world snow
		new Vector3(373,-24077,0)	//third wolrd alice
	};

	/// <summary>
	/// Same visibility rule as regular mines, with a 200-unit margin. An event mine that no longer
	/// exists in MineManager is freed whether or not it is in view.
	/// </summary>
	void checkEventMines(float minLimit,float maxLimit) {
		for(int i=0;i<eventMine.Count;i++) {
			DataForMine mine=InGameSerializedSingleton<MineManager>.Instance.getEventMine(i);
			if(mine==null) {
				if(eventMine[i]!=null) {
					eventMine[i].MarkAsPoolFree();
					eventMine[i]=null;
				}
			} else {
				if(eventMine[i]!=null) {
					// Frees the instance when its spot lies more than 200 units outside the
					// visible range [minLimit, maxLimit].
					if((eventMinePos[i].y+200<minLimit) || (eventMinePos[i].y-200>maxLimit)) {
						eventMine[i].MarkAsPoolFree();
						eventMine[i]=null;
					}
				}
				// Spawns only when the slot is empty and the spot overlaps the range widened by
				// 200. The -1 and false passed to preset differ from the values used for regular
				// mines.
				if((eventMine[i]==null) && (eventMinePos[i].y+200>minLimit) && (eventMinePos[i].y-200<maxLimit))  {
					eventMine[i]=minePrefab.PoolInstantiate() as MineItem;
					eventMine[i].preset(mine,eventMinePos[i],cachedTransform,-1,false);
				}
			}
		}
	}

	/// <summary>
	/// Lays bottom icons out right to left, 170 units apart: slot 0 at x=0, slot 1 at -170, slot 2
	/// at -340.
	/// </summary>
	void setDownIcoPos(Transform t,int i) {
		t.localPosition=new Vector3(-170*i,0,0);
	}

	/// <summary>
	/// Credits the coin at this slot through MineManager and floats the returned amount from the
	/// coin's world position; the format "'+'0" turns 25 into "+25". Clearing the slot lets
	/// checkDownIcons decide what to show there next.
	/// </summary>
	void coinClicked(int index) {
		int result=InGameSerializedSingleton<MineManager>.Instance.addMapCoin(index);
		FlowLabel label=flowPrefab.PoolInstantiate() as FlowLabel;
		label.startFlow(coins[index].transform.position,result.ToString("'+'0"));
		coins[index]=null;
	}

	/// <summary>
	/// Nudges a coin away from one mine and reports whether it overlapped the mine's main box. The
	/// main box is 285 wide by 210 high. A second, smaller box is offset to the side where the
	/// miner head stands. Callers stop looping over mines on the first true, so only a main-box hit
	/// ends the search.
	/// </summary>
	bool checkCoinPosByMinePos(ref Vector3 coinPos,Vector3 minePos,float from,float to) {
		float minMineDist=285f;
		float minMineDistY=210f;
		float xDistance = Mathf.Abs(minePos.x - coinPos.x);
		float yDistance = Mathf.Abs(minePos.y - coinPos.y);
		// Pushes along the axis where the coin is already closer. Example: mine (195,-742), coin
		// (100,-700): xDistance 95, yDistance 42, so the y branch runs. The coin is above, so y
		// becomes -742+210+0..49, between -532 and -483. If that exceeds to, it is flipped below
		// the mine.
		if(xDistance < minMineDist && yDistance < minMineDistY) {
			if(xDistance < yDistance) {
				if(coinPos.x < minePos.x) {
					//odleva
					coinPos.x = minePos.x-minMineDist-UnityEngine.Random.Range(0,100);
					// Stay inside the ±570 map width by moving to the other side of the mine
					// instead. The integer Random.Range excludes its upper bound, so the jitter is
					// 0..99.
					if(coinPos.x < -570) {
						coinPos.x = minePos.x+minMineDist+UnityEngine.Random.Range(0,100);
					}
				} else {
					//vpravo
					coinPos.x = minePos.x+minMineDist+UnityEngine.Random.Range(0,100);
					if(coinPos.x > 570) {
						coinPos.x = minePos.x-minMineDist-UnityEngine.Random.Range(0,100);
					}
				}
			} else {
				if(coinPos.y < minePos.y) {
					//do zpata
					coinPos.y = minePos.y-minMineDistY-UnityEngine.Random.Range(0,50);
					if(coinPos.y < from) {
						coinPos.y = minePos.y+minMineDistY+UnityEngine.Random.Range(0,50);
					}
				} else {
					//do predu
					coinPos.y = minePos.y+minMineDistY+UnityEngine.Random.Range(0,50);
					if(coinPos.y > to) {
						coinPos.y = minePos.y-minMineDistY-UnityEngine.Random.Range(0,50);
					}
				}
			}
			return true;
		}
		// Second box: the same +160 / -240 x offset that Update applies to the miner head, so
		// coins also avoid the head's spot beside a mine. minePos is a value parameter, so
		// shifting it does not touch the table.
		bool left=minePos.x < 0;
		if(left) {
			minePos.x+=160;
		} else {
			minePos.x-=240;
		}
		xDistance = Mathf.Abs(minePos.x - coinPos.x);
		yDistance = Mathf.Abs(minePos.y - coinPos.y);
		// Head box is 150 by 120; the push is sideways away from the map centre, or vertically
		// with an asymmetric 120 / 130 gap.
		if(xDistance < 150 && yDistance < 120) {
			if(xDistance < yDistance) {
				if(left) {
					coinPos.x = minePos.x+150+UnityEngine.Random.Range(0,30);
				} else {
					coinPos.x = minePos.x-150-UnityEngine.Random.Range(0,30);
				}
			} else {
				if(coinPos.y > minePos.y) {
					coinPos.y = minePos.y+120+UnityEngine.Random.Range(0,30);
				} else {
					coinPos.y = minePos.y-130-UnityEngine.Random.Range(0,30);
				}
			}
		}
		// A hit on the head box still returns false, so the caller keeps testing later mines.
		return false;
	}

	/// <summary>
	/// Brings coins and bottom shortcut icons in line with current game state; it is called on
	/// show, after animations, on mine data changes, after unpause and from anyPotentialChange.
	/// </summary>
	void checkDownIcons() {
		// Keeps at least seven coin slots so that coins[i] can be indexed for the saved coin
		// entries.
		while(coins.Count < 7) {
			coins.Add(null);
		}
		// MineManager is asked to update its coin data first; savedCoins is read afterwards.
		InGameSerializedSingleton<MineManager>.Instance.checkCoinToShow();
		SerializableList<int> savedCoins=InGameSerializedSingleton<MineManager>.Instance.savedData.coinValue;
		for(int i=0;i<savedCoins.Count;i++) {
			if(savedCoins[i] > 0) {
				if(coins[i] != null) {
					// Vector3.forward, with z = 1, stands for "no saved position yet". A live coin
					// whose position differs from the saved one is freed so it is rebuilt at the
					// right spot.
					Vector3 pos=(InGameSerializedSingleton<MineManager>.Instance.savedData.showedCoinPos.Count > i) ? InGameSerializedSingleton<MineManager>.Instance.savedData.showedCoinPos[i] : Vector3.forward;
					if(coins[i].transform.localPosition != pos) {
						coins[i].MarkAsPoolFree();
						coins[i] = null;
					}
				}
				if(coins[i] == null) {
					CoinInMineMap coin=coinPrefab.PoolInstantiate() as CoinInMineMap;
					Transform tran=coin.transform;
					tran.parent=cachedTransform;
					Vector3 pos=(InGameSerializedSingleton<MineManager>.Instance.savedData.showedCoinPos.Count > i) ? InGameSerializedSingleton<MineManager>.Instance.savedData.showedCoinPos[i] : Vector3.forward;
					// A z above 0.01 only happens with the Vector3.forward fallback, so this
					// branch places a brand-new coin and stores its position, giving it the same
					// place on later visits.
					if(pos.z > 0.01f) {
						pos.z=0;
						pos.x=UnityEngine.Random.Range(-570,570);
						DataForMine mine=InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
						if(mine==null) {
							mine=InGameSerializedSingleton<MineManager>.Instance.lastUnlockedMine;
						}
						// Coins are scattered around the selected mine, or the last unlocked one
						// when none is selected; negative indices go through the event mine
						// mapping.
						Vector3 minepos=(mine.mineIndex >= 0) ? minePositions[mine.mineIndex] : eventMinePos[(-1-(mine.mineIndex - -99990))];
						// Vertical window: 250 above the mine, and 250 below it plus 100 more for
						// every mine except index 0. For mine 3 at y=-1176 that gives from=-1526
						// and to=-926.
						float from=minepos.y-250;
						if(mine.mineIndex != 0) {
							from -= 100;
						}
						float to=minepos.y+250;

						// The y is rounded to a whole unit within the window; x was drawn from
						// -570..569.
						pos.y=Mathf.Round(UnityEngine.Random.Range(to,from));

						// Each mine table is scanned in order and the search stops at the first
						// main-box overlap, so later entries are not checked once a push has
						// happened.
						for(int j=0;j < minePositions.Length;j++) {
							if(checkCoinPosByMinePos(ref pos,minePositions[j],from,to)) {
								break;
							}
						}
						for(int j=0;j < eventMinePos.Length;j++) {
							if(checkCoinPosByMinePos(ref pos,eventMinePos[j],from,to)) {
								break;
							}
						}
						// The chosen position is saved, so the next pass takes the z=0 path and
						// keeps the coin where it is.
						InGameSerializedSingleton<MineManager>.Instance.setCoinPos(pos,i);

					}
					tran.localPosition=pos;
					tran.localScale=Vector3.one;
					coin.setFor(i);
					coin.onClick=coinClicked;
					coins[i]=coin;
				}
			} else {
				if(coins[i] != null) {
					coins[i].MarkAsPoolFree();
					coins[i]=null;
				}
			}
		}
		// Up to three shortcut candidates, in slot order: a per-time mine, the last unlocked mine
		// and a special-offer mine. Null entries get no icon.
		DataForMine[] wayLeftToSelect=new DataForMine[3];
		List<DataForMine> allMines=FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
		// Scans from the highest index down: the first unlocked PerTime mine that is not
		// temporarily locked wins. If every one is locked, the highest-index unlocked one is used.
		for(int i=allMines.Count-1;i>=0;i--) {
			if((allMines[i].mineLimitedType==DataForMine.MineLimitType.PerTime) && InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(allMines[i])) {
				if(InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(allMines[i],false)) {
					wayLeftToSelect[0]=allMines[i];
					break;
				} else if(wayLeftToSelect[0]==null) {
					wayLeftToSelect[0]=allMines[i];
				}
			}
		}
		// The newest unlocked mine gets a shortcut only when it is not already selected and no
		// head animation is pending.
		wayLeftToSelect[1]=InGameSerializedSingleton<MineManager>.Instance.lastUnlockedMine;
		if(wayLeftToSelect[1]==InGameSerializedSingleton<MineManager>.Instance.selectedMineData) {
			wayLeftToSelect[1]=null;
		} else {
			if(InGameSerializedSingleton<MineManager>.Instance.animHead()) {
				wayLeftToSelect[1]=null;
			}
		}

		// Same preference for special-offer mines over offer slots 3 down to 0: the first one that
		// is not temporarily locked wins, otherwise the highest locked one is used.
		for(int i=3;i>=0;i--) {
			DataForMine sofMine=InGameSerializedSingleton<SpecialOfferManager>.Instance.getSpecialMineFor(i);
			if(sofMine != null) {
				if(InGameSerializedSingleton<MineManager>.Instance.isNotTemporaryLocked(sofMine,false)) {
					wayLeftToSelect[2]=sofMine;
					break;
				} else if(wayLeftToSelect[2]==null) {
					wayLeftToSelect[2]=sofMine;
				}
			}
		}

		// The slot machine icon is added after the mine icons when a free spin or free superspin
		// is available and the tutorial allows the slot machine.
		bool needSlotmachies=(InGameSerializedSingleton<spinnMachine>.Instance.isFreeSpinn || InGameSerializedSingleton<spinnMachine>.Instance.isFreeSuperspin) && InGameSerializedSingleton<TutorialProgressManager>.Instance.isSlotmachineAllowed;
		int cnt=-1;
		// Walks the existing icon list in step with the candidates, reusing nodes and creating
		// pooled ones only when the list runs out. cnt gives each shown icon the next left slot.
		LinkedListNode<EventMineIco> eventMinePointer=downIcoList.First;
		for(int i=0;i<wayLeftToSelect.Length;i++) {
			if(wayLeftToSelect[i] != null) {
				if(eventMinePointer==null) {
					EventMineIco item=eventMinesIcoPrefab.PoolInstantiate() as EventMineIco;
					item.transform.parent=eventMineParent;
					item.transform.localScale=Vector3.one;
					downIcoList.AddLast(item);
					eventMinePointer=downIcoList.Last;
				}
				eventMinePointer.Value.loadFromData(wayLeftToSelect[i],this);
				eventMinePointer.Value.checkParticles();
				// Pre-increment makes the first shown icon use slot 0.
				setDownIcoPos(eventMinePointer.Value.transform,++cnt);
				eventMinePointer=eventMinePointer.Next;
			}
		}
		if(needSlotmachies) {
			if(eventMinePointer==null) {
				EventMineIco item=eventMinesIcoPrefab.PoolInstantiate() as EventMineIco;
				item.transform.parent=eventMineParent;
				item.transform.localScale=Vector3.one;
				downIcoList.AddLast(item);
				eventMinePointer=downIcoList.Last;
			}
			eventMinePointer.Value.loadFromData(null,this);
			eventMinePointer.Value.checkParticles();
			setDownIcoPos(eventMinePointer.Value.transform,++cnt);
			eventMinePointer=eventMinePointer.Next;
		}
		// Any nodes left after the last shown icon are removed and returned to the pool.
		while(eventMinePointer!=null) {
			// The next node is taken before removal, because a removed LinkedListNode is detached
			// from the list.
			LinkedListNode<EventMineIco> preventLoop=eventMinePointer;
			eventMinePointer=eventMinePointer.Next;
			downIcoList.Remove(preventLoop);
			preventLoop.Value.MarkAsPoolFree();
		}
	}

	/// <summary>
	/// Set to 3 by OnApplicationPause(true), counted down once per idle Update frame and set to -10
	/// after the refresh, so the refresh runs once per pause.
	/// </summary>
	int unpauseCounter=-1;
	/// <summary>
	/// After an app pause, forces a full refresh of map pieces and icons, since saved state may
	/// have changed while away.
	/// </summary>
	void unpauseRutine() {
		checkPositions(true);
		checkDownIcons();
		unpauseCounter=-10;
	}

	void checkPositionActionHandler() {
		checkPositions(false);
	}

	/// <summary>
	/// Visible range comes from the panel clip, where y is the centre and w the height. For
	/// example, clip y=-5000 and w=1000 give minLimit=-5500 and maxLimit=-4500. Mine 13 at y=-4620
	/// overlaps that range widened by 200 and is spawned; mine 12 at -4299 has -4499 above -4500
	/// and is not. force re-presets mines that are already visible.
	/// </summary>
	public void checkPositions(bool force) {
		Vector4 clippedPanner=dragPanel.panelClip;
		float minLimit=clippedPanner.y-clippedPanner.w/2.0f;
		float maxLimit=minLimit+clippedPanner.w;
		// Each kind of piece is freed in one pass and spawned in a later pass; decorations use
		// their sprite height as the margin.
		for(int i=0;i<enviromentDefs.Count;i++) {
			for(int j=0;j<enviromentDefs[i].positions.Count;j++) {
				if(enviromentDefs[i].item[j]!=null) {
					if((enviromentDefs[i].positions[j].y+enviromentDefs[i].ySize<minLimit) || (enviromentDefs[i].positions[j].y-enviromentDefs[i].ySize>maxLimit))  {
						enviromentDefs[i].item[j].MarkAsPoolFree();
						enviromentDefs[i].item[j]=null;
					}
				}
			}
		}
		for(int i=0;i<enviromentDefs.Count;i++) {
			for(int j=0;j<enviromentDefs[i].positions.Count;j++) {
				if(enviromentDefs[i].item[j]==null) {
					if((enviromentDefs[i].positions[j].y+enviromentDefs[i].ySize>minLimit) && (enviromentDefs[i].positions[j].y-enviromentDefs[i].ySize<maxLimit))  {
						enviromentDefs[i].item[j]=prefab.PoolInstantiate() as MineMapEnviroment;
						enviromentDefs[i].item[j].preset(enviromentDefs[i].spriteName,enviromentDefs[i].positions[j],cachedTransform);
					}
				}
			}
		}
		// Gates are freed when off-screen, or when MineManager no longer allows showing them,
		// unless the gate is the one waiting for its unlock animation.
		for(int i=0;i<mineGatePositions.Length;i++) {
			if(mineGates[i]!=null) {
				if((mineGatePositions[i].y+200<minLimit) || (mineGatePositions[i].y-200>maxLimit) || (!InGameSerializedSingleton<MineManager>.Instance.canShowMinegate(i) && i != mineGateUnlocked))  {
					mineGates[i].MarkAsPoolFree();
					mineGates[i]=null;
				}
			}
		}
		// Spawns a gate that is in view when it is allowed or pending unlock, presetting it with
		// the mine it guards.
		for(int i=0;i<mineGatePositions.Length;i++) {
			if((mineGates[i]==null) && (mineGatePositions[i].y+200>minLimit) && (mineGatePositions[i].y-200<maxLimit)) {
				if((InGameSerializedSingleton<MineManager>.Instance.canShowMinegate(i) || i==mineGateUnlocked)) {
					mineGates[i]=mineGatePrefab.PoolInstantiate() as MineGate;
					mineGates[i].preset(InGameSerializedSingleton<MineManager>.Instance.getMineForMinegate(i),mineGatePositions[i],cachedTransform);
				}
			}
		}
		// Mines use a fixed 200-unit margin around their table position.
		for(int i=0;i<mines.Count;i++) {
			if(mines[i]!=null) {
				if((minePositions[i].y+200<minLimit) || (minePositions[i].y-200>maxLimit))  {
					mines[i].MarkAsPoolFree();
					mines[i]=null;
				}
			}
		}
		// Picks the slot machine spot nearest the view centre; for ycenter=-8000 the distances are
		// 3730, 1063, 11150 and 17158, so entry 1 at y=-9063 is used.
		float ycenter=minLimit+(maxLimit-minLimit)*0.5f;
		int cloasestSlotmachie=0;
		float distFromSlotmachies=float.MaxValue;
		for(int i=0;i<slotmachinePos.Length;i++) {
			float newDist=Mathf.Abs(slotmachinePos[i].y-ycenter);
			if(newDist<distFromSlotmachies) {
				cloasestSlotmachie=i;
				distFromSlotmachies=newDist;
			}
		}
		slotmachineTransform.localPosition=slotmachinePos[cloasestSlotmachie];
		// Counts mines of type Always seen so far in index order, and each mine receives that
		// running count through preset.
		int alwaysIndex=0;
		for(int i=0;i<mines.Count;i++) {
			if(minePositions.Length <= i) {
				continue;
			}
			DataForMine data=InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(i);
			// The final flag marks the mine that is about to animate an unlock: the head's target,
			// or the mine behind the gate waiting to open.
			if((mines[i]==null) && (minePositions[i].y+200>minLimit) && (minePositions[i].y-200<maxLimit))  {
				mines[i]=minePrefab.PoolInstantiate() as MineItem;
				mines[i].preset(data,minePositions[i],cachedTransform,alwaysIndex,lastUnlockedMine==i || InGameSerializedSingleton<MineManager>.Instance.getMineIndexForMinegate(mineGateUnlocked)==i);
			} else if(force) {
				if(mines[i]!=null) {
					mines[i].preset(data,minePositions[i],cachedTransform,alwaysIndex,lastUnlockedMine==i || InGameSerializedSingleton<MineManager>.Instance.getMineIndexForMinegate(mineGateUnlocked)==i);
				}
			}
			// The count is raised after the preset call, so the first Always mine is given 0.
			if(data.mineLimitedType==DataForMine.MineLimitType.Always) {
				alwaysIndex++;
			}
		}
		// Event mines are checked last, with the same limits.
		checkEventMines(minLimit,maxLimit);
	}

	public void alignToSelected(bool immediately=true) {
		alignToMine(InGameSerializedSingleton<MineManager>.Instance.selectedMineData,immediately);
	}

	/// <summary>
	/// Scrolls the panel so the mine's map spot is centred; event mines are detected by an index
	/// below -99990 and mapped into eventMinePos.
	/// </summary>
	public void alignToMine(DataForMine mineToAlign,bool immediately) {
		if(mineToAlign.mineIndex < -99990) {
			dragPanel.alignToCenter(eventMinePos[(-1-(mineToAlign.mineIndex - -99990))],immediately,null,1.5f);
		} else {
			dragPanel.alignToCenter(minePositions[mineToAlign.mineIndex],immediately,null,1.5f);
		}
	}

	bool showDialogNow;
	DataForMine playAgainMine;
	/// <summary>
	/// A single DataForMine parameter means the map opens after that mine was played: it is
	/// selected without animation here, and ShowStarted then offers to play it again.
	/// </summary>
	public override void LoadParameters (params object[] Parameters) {
		base.LoadParameters (Parameters);
		if(Parameters!=null && Parameters.Length>0 && Parameters.Length==1 &&  (Parameters[0] is DataForMine)) {
			showDialogNow=true;
			playAgainMine=Parameters[0] as DataForMine;
			InGameSerializedSingleton<MineManager>.Instance.setMineAndShowWOAnim(Parameters[0] as DataForMine);
		} else {
			showDialogNow=false;
		}
	}

	string offerName=string.Empty;
	void checkSpecialOffers() {
		checkSpecialOffersAndDailyRewards(0);
	}

	/// <summary>
	/// Refreshes the daily reward button and its badge, and the limited-offer button with its
	/// countdown. It is wired to MarketManager events while the map is showing.
	/// </summary>
	public void checkSpecialOffersAndDailyRewards(int callbackCode) {
		dailyRewardButton.SetActive(InGameSerializedSingleton<TutorialProgressManager>.Instance.canDailyRewards);
		// The badge appears once the next claim time is in the past.
		if(InGameSerializedSingleton<MarketManager>.Instance.nextDayForClaim() < DateTime.Now) {
			dailyRewardBadge.show(false,-1,0);
		} else {
			dailyRewardBadge.hide();
		}
		// An empty or null name hides the offer button.
		offerName=InGameSerializedSingleton<MarketManager>.Instance.haveAnySpecialOffer();
		setOfferTime();
		limitedOfferButton.SetActive( ! string.IsNullOrEmpty(offerName));

	}

	/// <summary>
	/// Called every frame from Update to tick the offer countdown; the end time is compared against
	/// UTC.
	/// </summary>
	void setOfferTime() {
		if( !string.IsNullOrEmpty(offerName)) {
			DateTime dt=InGameSerializedSingleton<MarketManager>.Instance.endOfferTime(offerName);
			if(dt > DateTime.UtcNow) {
				TimeSpan span=dt.Subtract(DateTime.UtcNow);
				limitedOfferTime.SetTimeInSeconds((float)span.TotalSeconds);
			} else {
				// When the offer has expired, the whole check runs again, which reloads offerName
				// and the button's visibility.
				checkSpecialOffersAndDailyRewards(0);
			}
		}
	}

	/// <summary>
	/// Order matters here. Subscriptions and the animation state are reset first, then init, the
	/// panel is aligned and the pieces are spawned through checkPositions. Only after that does the
	/// play-again dialog run, so hideMineGate can find the spawned gate to explode.
	/// </summary>
	public override void ShowStarted () {
		checkSpecialOffersAndDailyRewards(0);
		slotmachineIco.SetActive(!InGameSerializedSingleton<TutorialProgressManager>.Instance.isSlotmachineAllowed);
		// These four subscriptions and friendsDataUpdated are all removed in HideStarted.
		InGameSerializedSingleton<MarketManager>.Instance.changeDailyRewards+=checkSpecialOffersAndDailyRewards;
		InGameSerializedSingleton<MarketManager>.Instance.changeSpecialOffer+=checkSpecialOffers;
		FunSingleton<ShopControler>.Instance.mineMapOfferPreloaded+=checkRewardVideButton;
		InGameSerializedSingleton<SpecialOfferManager>.Instance.specialMineChanged+=checkPositionActionHandler;
		toShowMine=null;
		InGameSerializedSingleton<MineManager>.Instance.friendsDataUpdated+=changeFriendsData;
		// 999999 is the idle state; any animStep above 99999 counts as idle for changeMineData and
		// the unpause refresh.
		animHead=false;
		animStep=999999;
		// Index of a gate whose unlock has not been animated yet, or negative when there is none.
		mineGateUnlocked=InGameSerializedSingleton<MineManager>.Instance.indexOfClaimedMinegate();

		base.ShowStarted();
		init();
		// Stars start hidden and already at their tween's end scale.
		for(int i=0;i<stars.Length;i++) {
			stars[i].gameObject.SetActive(false);
			stars[i].localScale=stars[i].GetComponent<TweenScale>().to;
		}
		alignToSelected(true);
		minerHead.Show();
		minerHead.enabled=false;
		minerHead.enabled=true;
		minerHead.enabled=false;

		// When the head will fly to the next mine, it starts hidden, the next mine's index is
		// stored as its target and the bottom buttons are hidden until the sequence ends.
		minerHead.gameObject.SetActive(!InGameSerializedSingleton<MineManager>.Instance.animHead());
		lastUnlockedMine=-1;
		if(InGameSerializedSingleton<MineManager>.Instance.animHead()) {
			lastUnlockedMine=InGameSerializedSingleton<MineManager>.Instance.getNextMineIndex();
			bottomGui.setButtonAllHiden();
		} else {
			bottomGui.setButtonShowed();
		}
		// Dragging stays off until the show finishes or an animation sequence re-enables it.
		dragPanel.enabled=false;
		checkPositions(false);
		// Play-again path: the pending gate is removed without animation.
		if(showDialogNow) {
			InGameSerializedSingleton<MineManager>.Instance.tryPlayMine(playAgainMine,false);
			if(mineGateUnlocked >= 0) {
				hideMineGate(mineGateUnlocked,false);
			}
		}
		dragPanel.enabled=false;
		showDialogNow=false;

		// Each shadow is tied to the gate with the same index and shows under the same condition
		// as the gate itself.
		for(int i=0;i<minePartShadow.Length;i++) {
			minePartShadow[i].SetActive(InGameSerializedSingleton<MineManager>.Instance.canShowMinegate(i) || mineGateUnlocked==i);
		}
		checkDownIcons();
		// Registration comes last so anyPotentialChange only reaches a fully set-up map.
		showedInstance=this;
		checkRewardVideButton();
	}

	/// <summary>
	/// Updates the reward video button when its visibility must change, or always while the show is
	/// in progress. The button is placed below and beside the selected mine.
	/// </summary>
	void checkRewardVideButton() {
		if(showInProgres || rewardVideoButton.gameObject.activeSelf != FunSingleton<ShopControler>.Instance.canShowMinemapVideo) {
			rewardVideoButton.gameObject.SetActive(FunSingleton<ShopControler>.Instance.canShowMinemapVideo);
			if(FunSingleton<ShopControler>.Instance.canShowMinemapVideo) {
				FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(rewardVideoSprite,FunSingleton<ShopControler>.Instance.mapAdSprite,1.0f);
				Vector3 pos=(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex >= 0) ? minePositions[InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex] : eventMinePos[(-1-(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex - -99990))];
				// Offset from the mine: 180 below it, and 100 toward the centre on the left side
				// or 160 on the right.
				pos.y-=180;
				pos.x+=(pos.x < 0) ? 100 : -160;
				// If the button would sit within 210 of the nearest slot machine on both axes, or
				// near the map bottom, it is moved 120 up (plus 200 more at the bottom) and 200
				// toward the centre. Example: mine 82 at (-355,-29150) gives (-255,-29330), which
				// lands at (-55,-29010).
				int cloasestSlotmachie=0;
				float distFromSlotmachies=float.MaxValue;
				for(int i=0;i<slotmachinePos.Length;i++) {
					float newDist=Mathf.Abs(slotmachinePos[i].y-pos.y);
					if(newDist<distFromSlotmachies) {
						cloasestSlotmachie=i;
						distFromSlotmachies=newDist;
					}
				}
				float xDif=Mathf.Abs(slotmachinePos[cloasestSlotmachie].x-pos.x);
				if(pos.y < -29200 || ((distFromSlotmachies<210) && (xDif<210))) {
					if(pos.y< -29200) {
						pos.y+=200;
					}
					pos.y+=120;
					pos.x+=(pos.x<0) ? 200 : -200;
				}
				rewardVideoButton.localPosition=pos;
			}
		}
	}

	/// <summary>
	/// Removes the subscriptions added in ShowStarted and unregisters the static instance; pooled
	/// pieces are freed later, in HideFinished.
	/// </summary>
	public override void HideStarted () {
		InGameSerializedSingleton<MineManager>.Instance.friendsDataUpdated-=changeFriendsData;
		InGameSerializedSingleton<SpecialOfferManager>.Instance.specialMineChanged-=checkPositionActionHandler;
		FunSingleton<ShopControler>.Instance.mineMapOfferPreloaded-=checkRewardVideButton;
		InGameSerializedSingleton<MarketManager>.Instance.changeDailyRewards-=checkSpecialOffersAndDailyRewards;
		InGameSerializedSingleton<MarketManager>.Instance.changeSpecialOffer-=checkSpecialOffers;
		base.HideStarted();
		showedInstance=null;
	}

	/// <summary>
	/// Returns environment sprites, mines and coins to the pool and clears their slots, so the next
	/// show rebuilds them through checkPositions and checkDownIcons.
	/// </summary>
	void hideAll () {
		minerHead.Hide();
		for(int i=0;i<enviromentDefs.Count;i++) {
			for(int j=0;j<enviromentDefs[i].positions.Count;j++) {
				if(enviromentDefs[i].item[j]!=null) {
					enviromentDefs[i].item[j].MarkAsPoolFree();
					enviromentDefs[i].item[j]=null;
				}
			}
		}
		for(int j=0;j<mines.Count;j++) {
			if(mines[j]!=null) {
				mines[j].MarkAsPoolFree();
				mines[j]=null;
			}
		}
		for(int i=0;i<coins.Count;i++) {
			if(coins[i]!=null) {
				coins[i].MarkAsPoolFree();
				coins[i]=null;
			}
		}
	}

	/// <summary>
	/// Only mines that are currently spawned refresh their friend photos; the others pick up new
	/// data when preset.
	/// </summary>
	void changeFriendsData () {
		for(int i=0;i<mines.Count;i++) {
			if(mines[i]!=null) {
				mines[i].updateFoto();
			}
		}
	}

	/// <summary>
	/// Reacts to any mine data change.
	/// </summary>
	void changeMineData(DataForMine mine) {
		slotmachineIco.SetActive(!InGameSerializedSingleton<TutorialProgressManager>.Instance.isSlotmachineAllowed);
		// For a star-gated mine that has just become unlocked while its star threshold is still
		// above the total, the gate guarding it is picked. If the map is idle, the gate sequence
		// starts at step 1001 after 0.05 s. During the head sequence (below 900), only the gate
		// index is recorded so the sequence picks it up when it ends.
		if(IsShowed && (mine.lockType==DataForMine.LockType.mineQuestAndStars)) {
			if(InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(mine) || InGameSerializedSingleton<MineManager>.Instance.savedData.isUnlocked(mine.name)) {
				if(InGameSerializedSingleton<MineManager>.Instance.allGainedStars < mine.unlockData2) {
					if(animStep > 99999) {
						mineGateUnlocked=InGameSerializedSingleton<MineManager>.Instance.getMinegateInxexForMine(mine.mineIndex);
						if(mineGateUnlocked >= 0) {
							animStep=1001;
							timer=0.05f;
							toShowMine=null;
						}
					} else if(animStep < 900) {
						mineGateUnlocked=InGameSerializedSingleton<MineManager>.Instance.getMinegateInxexForMine(mine.mineIndex);
					}
				}
			}
		}
		// Quest-locked mines that were bought play their unlock animation on the spawned instance,
		// if any. Event mines go through the same index mapping and a bounds check first.
		if(IsShowed && (mine.lockType==DataForMine.LockType.mineQuestLock)) {
			if(mine.mineIndex<0) {
				int eventIndex=(-1-(mine.mineIndex - -99990));
				if((eventIndex>=0) && (eventIndex<eventMine.Count) && eventMine[eventIndex]!=null) {
					eventMine[eventIndex].showBuyUnlockAnim();
				}
			} else if(mines[mine.mineIndex]!=null) {
				mines[mine.mineIndex].showBuyUnlockAnim();
			}
		}
		if(IsShowed) {
			checkDownIcons();
		}
	}

	/// <summary>
	/// Starts one of two sequences 0.25 s after the show ends: the star and head sequence at step
	/// 1, or the gate sequence at step 1001. Otherwise it enables dragging and checks trophies
	/// directly.
	/// </summary>
	public override void ShowFinished () {
		base.ShowFinished();
		if(InGameSerializedSingleton<MineManager>.Instance.animHead()) {
			timer=0.25f;
			animStep=1;
			animHead=true;
		} else if(mineGateUnlocked >= 0) {
			animStep=1001;
			timer=0.25f;
		} else {
			dragPanel.enabled=true;
			checkTrophies();
		}
	}

	void checkTrophies() {
		FunSingleton<TrophyManager>.Instance.checkTrophy(new int[] {0,2,3});
	}

	public override void HideFinished () {
		base.HideFinished();
		hideAll();
	}

	Vector3 moveDir=Vector3.zero;
	/// <summary>
	/// Callback when the stars on the played mine finish. It advances MineManager to the next mine
	/// and arms step 5 with a 0.1 s delay. moveDir.y=100 forces the flight direction to be computed
	/// on the first movement frame, and the 1-unit nudge moves the head off its resting spot.
	/// </summary>
	public void starShowed () {
		moveDir.y=100;
		InGameSerializedSingleton<MineManager>.Instance.switchToNextMine();
		animStep=5;
		timer=0.1f;
		Vector3 p=minerHead.transform.localPosition;
		p.y+=1;
		minerHead.transform.localPosition=p;
	}
	/// <summary>
	/// True while the head sequence runs; it is cleared when the head reaches its target.
	/// </summary>
	public bool animHead=false;
	/// <summary>
	/// Sequence state for Update: 1 waits, then shows stars (2). 5 moves the head, and 900 waits
	/// for a gate opened on the way. 6, 7 and 8 wait after an unlock animation, with 7 and 8
	/// allowing auto-play. 1001 to 1004 scroll to a gate and open it. Any value above 99999 is
	/// idle.
	/// </summary>
	int animStep=0;
	float timer;
	/// <summary>
	/// Index of the mine the head flies to; values of 0 or below skip the unlock follow-ups.
	/// </summary>
	int lastUnlockedMine=-1;
	/// <summary>
	/// Index into mineGates and mineGatePositions, or -1; hideMineGate resets it.
	/// </summary>
	int mineGateUnlocked=-1;
	/// <summary>
	/// Mine to auto-play after its unlock animation; null skips auto-play.
	/// </summary>
	public DataForMine toShowMine;
	/// <summary>
	/// Runs when a gate's hide animation ends, or directly when the gate was not spawned. It posts
	/// the world-opened social action with the world name key "w" plus the gate index (gate 1 gives
	/// "w1") and frees the gate.
	/// </summary>
	void mineGateAnimFinished (int i) {
		// The gate index is formatted with "'w'0" to build the language key for the world name.
		Dictionary<string,object> dataSet=new Dictionary<string,object>() {
			{ "description",string.Format(Language.Get("open_graph_world"),Language.Get(i.ToString("'w'0"))) }
		};
		InGameSerializedSingleton<OnlineFeatures>.Instance.commonOpengraphAction(5,dataSet);

		if(mineGates[i]!=null) {
			mineGates[i].MarkAsPoolFree();
			mineGates[i]=null;
		}
		// When the gate sequence ends with a mine to show, that mine's unlock animation runs and
		// the result (0 to 2) selects step 6, 7 or 8. A mine that is not spawned counts as 2 when
		// it is unlocked and 0 when it is not.
		if(animStep==1004) {
			if(toShowMine!=null) {
				MineItem mine=mines[InGameSerializedSingleton<MineManager>.Instance.getMineIndexForMinegate(i)];
				int unlockAnim=2;
				if(mine!=null) {
					unlockAnim=mine.showUnlockAnim();
				} else {
					if(!InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(toShowMine)) {
						unlockAnim=0;
					}
				}
				timer=0.5f;
				animStep=6+unlockAnim;
			} else {
				dragPanel.enabled=true;
				MineItem mine=mines[InGameSerializedSingleton<MineManager>.Instance.getMineIndexForMinegate(i)];
				if(mine!=null) {
					mine.showUnlockAnim();
				}
				animStep=999999;
			}
		} else if(animStep==900) {
			animStep=5;
		}
	}

	/// <summary>
	/// Opens gate i with an explosion, animated or not. It also records the current star total as
	/// the last shown total and clears the pending gate index.
	/// </summary>
	void hideMineGate(int i,bool anim) {
		// An index out of range only logs the index and re-enables dragging, so the map is not
		// left frozen.
		if(i<0 || i >= mineGates.Count) {
			Debug.Log(string.Format("try hide wrong indexed mine gate {0}",i));
			dragPanel.enabled=true;
			return;
		}
		// The shadow tied to the gate is hidden right away in every valid case.
		minePartShadow[i].SetActive(false);
		if(mineGates[i]!=null) {
			ScreenGuiContainer.Instance.playExplosionOnPos(mineGates[i].cachedTransform.position,cachedTransform);
			if(anim) {
				mineGates[i].hideAnim(i,mineGateAnimFinished);
			} else {
				dragPanel.enabled=true;
				mineGates[i].MarkAsPoolFree();
				mineGates[i]=null;
			}
			InGameSerializedSingleton<MineManager>.Instance.savedData.lastShowStars=InGameSerializedSingleton<MineManager>.Instance.allGainedStars;
			mineGateUnlocked=-1;
		} else {
			InGameSerializedSingleton<MineManager>.Instance.savedData.lastShowStars=InGameSerializedSingleton<MineManager>.Instance.allGainedStars;
			mineGateUnlocked=-1;
			mineGateAnimFinished(i);
		}
	}

	/// <summary>
	/// Only the pause edge is recorded; the refresh itself waits for idle Update frames.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if(pause) {
			unpauseCounter=3;
		}
	}

	/// <summary>
	/// Frame driver: it ticks the offer countdown, advances the animStep sequences and keeps the
	/// miner head placed next to the selected mine.
	/// </summary>
	void Update () {
		setOfferTime();
		// After the delay, dragging is turned off and the panel scrolls to the pending gate. The
		// scroll callback moves to step 1003, so 1002 is only a wait.
		if(animStep==1001) {
			timer-=Time.deltaTime;
			if(timer<0) {
				animStep=1002;
				dragPanel.enabled=false;
				dragPanel.alignToCenter(mineGatePositions[mineGateUnlocked],false,() => {
					animStep=1003;
					}, 1.5f);
			}
		}
		// The animated hide calls mineGateAnimFinished when done; step 1004 tells that handler the
		// gate sequence is running.
		if(animStep==1003) {
			hideMineGate(mineGateUnlocked,true);
			animStep=1004;
		}
		// Stars are only shown when the selected mine is spawned; starShowed continues the
		// sequence.
		if(animHead && animStep==1) {
			if((timer-=Time.deltaTime) < 0) {
				animStep=2;
				int mineIndex=InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex;
				if(mines[mineIndex]!=null) {
					mines[mineIndex].showStars(starShowed,stars);
				}
			}
		}
		// Target for the head: the selected mine's spot, offset 160 right on the left half or 240
		// left on the right half while the head is visible (the same offset used when placing
		// coins).
		Vector3 setpos=(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex >= 0) ? minePositions[InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex] : eventMinePos[(-1-(InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineIndex - -99990))];
		if(minerHead.gameObject.activeSelf) {
			if(setpos.x < 0.0f) {
				setpos.x+=160.0f;
			} else {
				setpos.x-=240.0f;
			}
		}
		// The short delay after starShowed. When it ends, the head becomes visible. If the target
		// mine is star-gated and its threshold is met, the sequence pauses at 900 while the
		// guarding gate opens.
		if(timer>0.0f && animHead && animStep==5) {
			timer-=Time.deltaTime;
			if(timer<=0.0f) {
				minerHead.gameObject.SetActive(true);
				minerHead.enabled=true;
				if(lastUnlockedMine>0) {
					DataForMine unlockmine=InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(lastUnlockedMine);
					if(unlockmine.lockType==DataForMine.LockType.mineQuestAndStars && unlockmine.unlockData2 <= InGameSerializedSingleton<MineManager>.Instance.allGainedStars) {
						animStep=900;
						hideMineGate(InGameSerializedSingleton<MineManager>.Instance.getMinegateInxexForMine(lastUnlockedMine),true);
					}
				}
			}
		} else if(animHead && animStep==900) {
			//do nothing
		} else if(animHead && animStep==5) {
			// Head flight at 3000 units per second. The direction is recomputed while moveDir.y is
			// above -0.01, which is forced once by starShowed. For a straight drop of 400 units at
			// 60 fps, each frame moves about 50 units, about 8 frames.
			Vector3 pos=minerHead.transform.localPosition;
			if(moveDir.y > -0.01f) {
				moveDir=new Vector2(setpos.x-pos.x,setpos.y-pos.y).normalized;
			}
			Vector3 position=pos+moveDir*Time.deltaTime*3000.0f;
			// Arrival is tested on y alone, because the flight always heads down the map; the head
			// then snaps onto the target.
			if(position.y <= setpos.y) {
				minerHead.transform.localPosition=setpos;
				animHead=false;
				dragPanel.enabled=true;
				minerHead.stopAnim();
				// A gate still pending takes priority. Otherwise the unlock animation of the
				// reached mine picks step 6, 7 or 8 and marks it for auto-play.
				if(mineGateUnlocked>=0) {
					animStep=1001;
				} else {
					animStep=6;
					if(lastUnlockedMine > 0 && mines[lastUnlockedMine]!=null) {
						animStep+=mines[lastUnlockedMine].showUnlockAnim();
						toShowMine=InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(lastUnlockedMine);
					}
					timer=0.5f;
					lastUnlockedMine=-1;
				}
			} else {
				minerHead.transform.localPosition=position;
			}
		} else {
			minerHead.transform.localPosition=setpos;
		}

		// Waits 0.5 s after an unlock. Auto-play happens only for steps 7 and 8, when the booster
		// screen is neither showing nor opening and the spin machine object is inactive. Otherwise
		// the sequence moves to the pending gate or goes idle.
		if(animStep==6 || animStep==7 || animStep==8) {
			if(timer<0) {
				dragPanel.enabled=true;
				if(ScreenGuiContainer.Instance.BoosterScreen.IsShowed==false
				   && ScreenGuiContainer.Instance.BoosterScreen.showInProgres==false) {
					if(animStep==7 || animStep==8) {
						if(toShowMine!=null && !InGameSerializedSingleton<spinnMachine>.Instance.gameObject.activeSelf) {
							InGameSerializedSingleton<MineManager>.Instance.tryPlayMine(toShowMine,false);
							animStep=999999;
							if(mineGateUnlocked>=0) {
								hideMineGate(mineGateUnlocked,false);
							}
						} else {
							if(mineGateUnlocked>=0) {
								animStep=1001;
							} else
								animStep=999999;
						}
					} else {
						if(mineGateUnlocked>=0) {
							animStep=1001;
						} else
							animStep=999999;
					}
				} else {
					if(mineGateUnlocked>=0) {
						animStep=1001;
					} else
						animStep=999999;
				}
				// Every path out of the wait restores the bottom buttons and refreshes trophies
				// and icons.
				bottomGui.setButtonShowed();
				checkTrophies();
				checkDownIcons();
			}
			// The decrement runs after the check, so the wait ends on the first frame after the
			// timer has gone negative.
			timer-=Time.deltaTime;
		}
		// The pause refresh only runs in the idle state, so it never interrupts a sequence.
		if(animStep>99999) {
			if(unpauseCounter>0) {
				if((unpauseCounter-=1)==0) {
					unpauseRutine();
				}
			}
		}
	}

	public MinerEquipmentSetterWitnAnim minerHead;

	public DownPannel bottomGui;
	Vectrosity.VectorLine mineLine;
	/// <summary>
	/// One coordinate per gate; mineGates, minePartShadow and the MineManager gate indices all use
	/// the same order.
	/// </summary>
	Vector3[] mineGatePositions=new Vector3[] {
		new Vector3(0,-7740,0),
		new Vector3(0,-15440,0),
		new Vector3(0,-22124,0)
	};
	public List<MineGate> mineGates;

	public UnityEngine.Material lineMaterial;

	public FlowLabel flowPrefab;

	public Vector3[] linePoints;
	/// <summary>
	/// Control points of the spline drawn by init; each point is a map coordinate near a mine or a
	/// bend of the path.
	/// </summary>
	Vector3[] predefinedLinePoints=new Vector3[] {

		new Vector3(-260,-420,0),new Vector3(160,-680,0),
		new Vector3(120,-900,0),new Vector3(-350,-1210,0),
		new Vector3(-340,-1300,0),new Vector3(210,-1590,0),

		new Vector3(-360,-1800,0),new Vector3(-220,-2050,0),
		new Vector3(100,-2210,0),new Vector3(90,-2350,0),

		new Vector3(-368,-2567,0),new Vector3(-330,-2800,0),
		new Vector3(280,-2960,0),new Vector3(-320,-3332,0),

		new Vector3(-510,-3550,0),new Vector3(360,-3633,0),
		new Vector3(340,-3780,0),new Vector3(-246,-3985,0),

		new Vector3(280,-4350,0),new Vector3(-250,-4600,0),
		new Vector3(320,-5050,0),new Vector3(-260,-5250,0),
		
		new Vector3(-250,-5450,0),new Vector3(250,-5700,0),
		new Vector3(-320,-6100,0),new Vector3(240,-6400,0),

		new Vector3(-305,-6900,0),new Vector3(150,-7350,0),
		new Vector3(140,-7500,0),new Vector3(-310,-8130,0),

		new Vector3(340,-8420,0),new Vector3(-400,-8740,0),
		new Vector3(300,-9060,0),new Vector3(-400,-9330,0),
		
		new Vector3(-390,-9480,0),new Vector3(260,-9640,0),
		new Vector3(-370,-9980,0),new Vector3(-310,-10250,0),

		new Vector3(310,-10640,0),new Vector3(-310,-10720,0),
		new Vector3(-300,-10980,0),new Vector3(360,-11300,0),

		new Vector3(390,-11500,0),new Vector3(-300,-11660,0),
		new Vector3(-200,-11740,0),new Vector3(380,-12020,0),

		new Vector3(320,-12180,0),new Vector3(-280,-12400,0),
		new Vector3(420,-12790,0),new Vector3(380,-12950,0),
		new Vector3(0,-12900,0),new Vector3(-285,-13050,0),

		new Vector3(-260,-13100,0),new Vector3(350,-13250,0),
		new Vector3(500,-13560,0),new Vector3(350,-13640,0),
		new Vector3(-380,-13750,0),new Vector3(265,-14030,0),

		new Vector3(-380,-14200,0),new Vector3(-380,-14300,0),
		new Vector3(100,-14760,0),new Vector3(500,-14900,0),
		new Vector3(500,-15060,0),new Vector3(400,-15200,0),
		new Vector3(0,-15800,0),new Vector3(-300,-16190,0),

		new Vector3(300,-16310,0),new Vector3(-265,-16600,0),
		new Vector3(270,-16960,0),new Vector3(-270,-17120,0),
		new Vector3(-270,-17230,0),new Vector3(460,-17460,0),
		new Vector3(-290,-17720,0),new Vector3(300,-18020,0),

		new Vector3(-320,-18220,0),new Vector3(-300,-18860,0),
		new Vector3(380,-19120,0),new Vector3(360,-19250,0),
		new Vector3(-390,-19300,0),new Vector3(-390,-19390,0),
		new Vector3(320,-19600,0),new Vector3(300,-19800,0),
		
		new Vector3(-420,-19850,0),new Vector3(320,-20200,0),
		new Vector3(-400,-20330,0),new Vector3(-405,-20560,0),
		new Vector3(320,-20680,0),new Vector3(300,-20820,0),

		new Vector3(-380,-20850,0),new Vector3(-370,-21050,0),
		new Vector3(20,-21410,0),new Vector3(20,-21610,0),
		new Vector3(0,-22110,0),new Vector3(300,-22510,0),
		new Vector3(-270,-22620,0),new Vector3(-270,-22810,0),
		new Vector3(440,-22920,0),new Vector3(-250,-23270,0),
		new Vector3(-260,-23350,0),new Vector3(420,-23680,0),
		new Vector3(440,-23720,0),new Vector3(-320,-24050,0),

		new Vector3(380,-24420,0),new Vector3(390,-24550,0),
		new Vector3(10,-24730,0),new Vector3(-210,-24760,0),
		new Vector3(-230,-24890,0),new Vector3(390,-25160,0),
		new Vector3(-340,-25440,0),new Vector3(-340,-25500,0),
		new Vector3(50,-25750,0),new Vector3(370,-25790,0),
		new Vector3(370,-25810,0),new Vector3(-270,-26280,0),

		new Vector3(-270,-26300,0),new Vector3(380,-26530,0),
		new Vector3(380,-26580,0),new Vector3(380,-26650,0),
		new Vector3(-400,-27100,0),new Vector3(420,-27230,0),
		new Vector3(420,-27250,0),new Vector3(-420,-27720,0),
		new Vector3(350,-28030,0),new Vector3(-230,-28300,0),
		new Vector3(-230,-28450,0),new Vector3(370,-28760,0),
		new Vector3(370,-28840,0),new Vector3(100,-28980,0),
		new Vector3(-355,-29150,0)


	};
}
