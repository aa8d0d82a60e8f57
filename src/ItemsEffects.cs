/*
 * Sums the effects of equipped items into one set of fields and derives final multipliers from
 * them, such as speed, poison, fire, damage, bomb, laser and robot. Static tables, all indexed by
 * the same effect id from 0 to effectCounts-1, describe how an effect is generated. They hold the
 * item categories and level ranges it fits, whether it is allowed and positive, which ids it
 * excludes, its minimum quality, weight, cost, rounding step and value bounds. getAllTypeEffect
 * filters these tables into a weighted list of candidate ids, and getEffectObject turns quality
 * and item level into that effect's parameter. prestartUpdate then applies an id and its parameter
 * to an instance, which needs reset first because many of those delegates keep maxima or add up.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Класс хранит в себе итоговые эффекты от всех аммулетов и кольце
/// Я знаю что я усложнил простую задачу этим,
/// Но мне до зарезу было необходимо преобразовывать эффекты
/// </summary>
public class ItemsEffects
{
	/// <summary>
	/// Кто нпперлые - не имеют иммунитета или уязвимости к паукам и червякам
	/// </summary>
	public bool wormAndSpiderImunity;
	/// <summary>
	/// Set by the effect-1 update delegate. Effects 0 and 1 name each other in denyTogether, so
	/// effect generation never offers them together.
	/// </summary>
	public bool wormAndSpiderWeaknes;

	//скорость
	/// <summary>
	/// УСКОРЕНИЕ ПЕРЕДВИЖЕНИЯ (бег)
	/// </summary>
	public float speedUp = 1.0f;
	/// <summary>
	/// ЗАМЕДЛЕНИЕ ПЕРЕДВИЖЕНИЯ (Сердечко, лапка паука и прочие эффекты на замедление)
	/// </summary>
	public float speedDown = 1.0f;
	/// <summary>
	/// ИТОГОВЫЙ множитель скорости
	/// </summary>
	public float speedChanged
	{
		// Product of the two factors, for example speedUp 1.1 and speedDown 0.95 give 1.045; both
		// default to 1, so with no speed effects the multiplier is 1.
		get
		{
			return (speedUp * speedDown);
		}
	}

	/// <summary>
	/// Множитель частоты появления предметов
	/// </summary>
	public float itemSpawnRateMultiplay = 1f;

	//Модификаторы ЯДА
	/// <summary>
	/// ЗАЩИТА ОТ ЯДА (Эффект наложения яда улучшается)
	/// Актуально для монстров и проявляется в спец. эффектах всего
	/// </summary>
	public float poisonAdd = 0f;
	/// <summary>
	/// УЯЗВИМОСТЬ К ЯДУ (Эффект наложения яда ухудшается)
	/// </summary>
	public float poisonDown = 0f;
	/// <summary>
	/// ИТОГОВЫЙ множитель на наложения яда
	/// </summary>
	public float poisonStreange
	{
		// Both parts start at 0, so the result is 1 with no poison effect, 1.5 with poisonAdd 0.5
		// alone, and 1 again if both are 0.5.
		get
		{
			return (1f + poisonAdd - poisonDown);
		}
	}

	/// <summary>
	/// МОДИФИКАТОР РЕГЕНЕРАЦИИ ЗДОРОВЬЯ
	/// </summary>
	public float regenPower;
	/// <summary>
	/// Stored as zero or a negative number by the effect-28 delegate, so it lowers
	/// regenerationStreange when added.
	/// </summary>
	public float degenPower;
	/// <summary>
	/// ИТОГОВАЯ скорость регенерации/уронра здоровья
	/// </summary>
	public float regenerationStreange
	{
		// Plain sum, not a multiplier: regenPower 3 with degenPower -2 gives 1, and with no
		// effects it is 0.
		get
		{
			return (regenPower + degenPower);
		}
	}

	//Множитель восстановления маны, проявляется когда талисман был на шее
	public int manaToGainDiff;

	//УРОН
	/// <summary>
	/// БОЕВАЯ ПОДГОТОВКА, очевидно, увеличение урона
	/// </summary>
	public float damageAdd;
	/// <summary>
	/// НЕДАВНЯЯ БОЛЕЗНЬ, уменьшение урона
	/// </summary>
	public float damageDown;
	/// <summary>
	/// ИТОГОВЫЙ модификатор урона (обычного)
	/// </summary>
	public float damageMult
	{
		// Additive bonus and penalty around 1: damageAdd 0.1 and damageDown 0.05 give 1.05.
		get
		{
			return (1f + damageAdd - damageDown);
		}
	}

	///<summary>
	///Влияет на урон от бомб
	/// </summary>
	public float bombDamageAdd;
	/// <summary>
	/// Raised to the largest parameter of any effect-27 item; subtracted in bombDemageMult.
	/// </summary>
	public float bombDamageDown;
	///<summary>
	///Влияет на урон от взрывчатки
	/// </summary>
	public float stoneDamageAdd;
	/// <summary>
	/// Raised to the largest parameter of any effect-24 item; subtracted in stoneDemageMult.
	/// </summary>
	public float stoneDamageDown;

	/// <summary>
	/// Same form as damageMult: bombDamageAdd 0.33 with no penalty gives 1.33, and bombDamageDown
	/// 0.25 alone gives 0.75.
	/// </summary>
	public float bombDemageMult
	{
		get
		{
			return (1f + bombDamageAdd - bombDamageDown);
		}
	}
	
	/// <summary>
	/// stoneDamageDown 0.33 alone gives 0.67. With nothing set the result is 1.
	/// </summary>
	public float stoneDemageMult
	{
		get
		{
			return (1f + stoneDamageAdd - stoneDamageDown);
		}
	}

	/// <summary>
	/// Net counter: effect 34 adds one per item and effect 33 subtracts one, so only the balance is
	/// kept.
	/// </summary>
	public int laserChange;
	/// <summary>
	/// Net counter like laserChange, raised by effect 36 and lowered by effect 35.
	/// </summary>
	public int robotChange;
	
	/// <summary>
	/// Only the sign of the counter matters: robotChange 2 and robotChange 1 both give 1.5, -3
	/// gives 0.5, and 0 gives 1.
	/// </summary>
	public float robotMult
	{
		get
		{
			return (1f+getSign(robotChange)*0.5f);
		}
	}

	/// <summary>
	/// Same sign-only rule as robotMult: one effect-34 item and one effect-33 item cancel to 0,
	/// giving 1.
	/// </summary>
	public float laserMult
	{
		get
		{
			return (1f + getSign(laserChange) * 0.5f);
		}
	}

	/// <summary>
	/// Returns -1, 0 or 1 for the sign of num; used so that several stacked items change the laser
	/// and robot multipliers no more than one does.
	/// </summary>
	private static int getSign(int num)
	{
		return (num==0?0:(num<0?-1:1));
	}
	//Ползунок
	public bool bombShiels;
	//Огненное сердце - переводит дебафы тепла в яд
	public bool pyromatic;
	//Золотое сердце
	public bool isGreed;
	//Брра, не запутаюсь? на всякий:
	//Защита от ПАУТИНЫ
	public bool spiderWebImunity;

	//Карманные часы
	public bool firstReviveFree;
	//Лопата
	public bool replaceObstacles;
	//Влияют на баффы и дебаффы
	public float fireAdd = 0f;
	//Термоядер
	public float fireDown = 0f;
	/// <summary>
	/// ИТОГОВЫЙ множитель огня
	/// </summary>
	public float fireStreange
	{
		get
		{
			return (1f + fireAdd - fireDown);
		}
	}
	//Перезапуск ловушек (если бы была возможнось выбить учительницу)
	public bool clearingBlast;

	/// <summary>
	/// Сброс всех накопленных эффектов к значениям по умолчанию
	/// </summary>
	public void reset()
	{
		// Every accumulated field goes back to neutral here. The update delegates only raise
		// maxima or add to counters, so skipping reset before rebuilding would keep effects of
		// removed items and make additive fields grow on each rebuild.
		wormAndSpiderImunity = false;
		wormAndSpiderWeaknes = false;
		spiderWebImunity = false;
		// Starting both at 1 matters for the comparisons in delegates 2 and 3: speedUp can only be
		// raised above 1 and speedDown only lowered below 1, so an effect-2 parameter of 0.9 would
		// be ignored.
		speedUp = speedDown = 1f;
		poisonAdd = poisonDown = 0f;
		// From 0, regenPower accepts only positive parameters and degenPower only goes negative,
		// matching the sign used in regenerationStreange.
		regenPower = degenPower = 0f;
		fireAdd = fireDown = 0f;
		damageAdd = damageDown = 0f;
		// Back to 1 because effects 12 and 13 add or subtract 0.5 per item instead of assigning.
		itemSpawnRateMultiplay = 1f;
		// Counter fields return to 0 because effects 20 and 21 step them by one per item.
		manaToGainDiff = 0;
		bombShiels = false;
		stoneDamageAdd = stoneDamageDown = 0f;
		bombDamageAdd = bombDamageDown = 0f;
		firstReviveFree = false;
		pyromatic = false;
		isGreed = false;
		replaceObstacles = false;
		// Zero counters give laserMult and robotMult a value of exactly 1.
		laserChange = robotChange = 0;
		clearingBlast = false;
	}

	//дальше что связано с динамическим формированием ссписок доступных эффектов по уровням/категориям/позитиву
	/// <summary>
	/// Кол-во видов различных эффектов
	/// </summary>
	public const int effectCounts = 38;

	/// <summary>
	/// Вспомагательная таблица - категории вещей, к которым применимы эффекты
	/// </summary>
	public static CategoryFlag[] allowForCategory = new CategoryFlag[]{CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.HELMET|CategoryFlag.PICKAXE|CategoryFlag.CLOTHES,
		CategoryFlag.HELMET|CategoryFlag.PICKAXE|CategoryFlag.CLOTHES,
		CategoryFlag.PICKAXE|CategoryFlag.CLOTHES,
		CategoryFlag.ALL,	//5
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.MAGIC|CategoryFlag.RING,
		CategoryFlag.ALL,
		CategoryFlag.ALL,	//10
		CategoryFlag.NONE,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.MAGIC|CategoryFlag.RING,
		CategoryFlag.MAGIC|CategoryFlag.RING,	//15
		CategoryFlag.HELMET|CategoryFlag.CLOTHES,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.MAGIC|CategoryFlag.RING|CategoryFlag.LANTERN,	//20
		CategoryFlag.MAGIC|CategoryFlag.RING|CategoryFlag.LANTERN,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.ALL,	//25
		CategoryFlag.HELMET|CategoryFlag.CLOTHES,
		CategoryFlag.ALL,
		CategoryFlag.HELMET|CategoryFlag.CLOTHES,
		CategoryFlag.ALL,
		CategoryFlag.HELMET|CategoryFlag.CLOTHES|CategoryFlag.MAGIC,	//30
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.ALL,
		CategoryFlag.ALL,	//35
		CategoryFlag.ALL,
		CategoryFlag.PICKAXE
		};

	/// <summary>
	/// Вспомагательная таблица - левая граница применимости эффекта для определенного уровня
	/// </summary>
	public static int[] fromLevel = new int[]{10,
		10,
		int.MinValue,
		int.MinValue,
		 10,
		int.MinValue,	//5
		 10,
		int.MinValue,
		int.MinValue,
		 20,
		 20,	//10
		int.MinValue,
		int.MinValue,
		int.MinValue,
		int.MinValue,
		int.MinValue,	//15
		int.MinValue,
		int.MinValue,
		int.MinValue,
		int.MinValue,
		int.MinValue,	//20
		int.MinValue,
		 10,
		int.MinValue,
		int.MinValue,
		int.MinValue,	//25
		 20,
		int.MinValue,
		int.MinValue,
		int.MinValue,
		 10,	//30
		 10,
		int.MinValue,
		 20,
		 20,
		 20,	//35
		 20,
		 20};
	/// <summary>
	/// Вспомагательная таблица - правая граница применимости эффекта для определенного уровня
	/// </summary>
	public static int[] toLevel = new int[]{int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,	//5
		int.MaxValue,
		int.MaxValue,
		 30,
		 int.MaxValue,
		 int.MaxValue,	//10
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,	//15
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,	//20
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,	//25
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,	//30
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,
		int.MaxValue,	//35
		int.MaxValue,
		int.MaxValue};

	/// <summary>
	/// Вспомагательная таблица - разрешенные эффекты
	/// </summary>
	public static bool[] allowed = new bool[]{true,
										      true,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //5
		                                      true,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //10
		                                      false,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //15
		                                      true,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //20
		                                      true,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //25
		                                      true,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //30
		                                      true,
		                                      true,
		                                      true,
		                                      true,
		                                      true,             //35
		                                      true,
		                                      true};

	/// <summary>
	/// Вспомагательная таблица - положительные эффекты
	/// </summary>
	public static bool[] isPositive = new bool[]{true,
										   false,
		                                   false,
		                                   true,
		                                   true,
		                                   true,	//5
		                                   false,
		                                   true,
		                                   true,
		                                   true,
		                                   false,	//10
		                                   true,
		                                   true,
		                                   false,
		                                   true,
		                                   false,	//15
		                                   true,
		                                   true,
		                                   false,
		                                   true,
		                                   true,	//20
		                                   false,
		                                   false,
		                                   true,
		                                   true,
		                                   true,	//25
		                                   true,
		                                   true,
		                                   false,
		                                   true,
		                                   true,	//30
		                                   false,
		                                   false,
		                                   true,
		                                   false,
		                                   true,	//35
		                                   false,
		                                   true};

	//Таблица массивов, для каждого аммулета - перечень аммулетов, с которыми он не может взаимодействовать
	public static int[][] denyTogether = new int[][] {new int[]{1},
													  new int[]{0},
													  new int[]{3},
													  new int[]{2},
													  new int[]{37},
													  new int[]{},					//5
													  new int[]{25},
													  new int[]{},
													  new int[]{19},
													  new int[]{10},
													  new int[]{9},					//10
													  new int[]{28},
													  new int[]{13},
													  new int[]{12},
													  new int[]{15},
													  new int[]{14},				//15
													  new int[]{28},
													  new int[]{18,24,27,31,32},
													  new int[]{17,24,27,31,32},
													  new int[]{8},
													  new int[]{21},				//20
													  new int[]{20},
													  new int[]{23},
													  new int[]{22},
													  new int[]{17,18,27,31,32},
													  new int[]{6},					//25
													  new int[]{},
													  new int[]{17,18,24,31,32},
													  new int[]{16},
													  new int[]{},
													  new int[]{},					//30
													  new int[]{17,18,24,27,32},
													  new int[]{17,18,24,27,31},
													  new int[]{34},
													  new int[]{33},
													  new int[]{36},				//35
		                                              new int[]{35},
		                                              new int[]{4}
													  };
	/// <summary>
	/// Вспомогая8ельная таблица - минимальное значение качества, которое можно получить при этом эффекта
	/// </summary>
	private static float[] qualityMinLimit = new float[]{0f,
													    0f,
														0f,
														0f,
														0f,
														0f,	//5
														0f,
														0f,
														0f,
														0f,
														0f,	//10
														0f,	
														0f,
														0f,
														0f,
														0f,	//15
														0f,
														0f,
														0f,
														0f,
														0f,	//20
														0f,
														0f,
														0f,
														0f,
														0f,	//25
														0f,
														0f,
														0f,
														0.8f,
														0f,	//30
														0f,
														0f,
														0f,
														0f,
														0f,	//35
														0f,
														0f};


	/// <summary>
	/// Вспомогательная таблица - шанс выпадения аммулета при наличие абсолютно всех разрешающих проверок
	/// </summary>
	static int[] chanceToGen = new int[]{60,
	 									 60,
										 100,
										 100,
										 40,
										 60,	//5
										 60,
										 40,
										 15,
										 50,
										 100,	//10
										 0,
										 50,
										 50,
										 50,	
										 100,	//15
										 60,
										 100,	
										 100,
										 100,
										 100,	//20
										 100,
										 60,
										 100,
										 100,
										 100,	//25
										 100,
										 70,
										 60,
										 30,
										 50,	//30
										 75,
										 75,
										 100,
										 50,
										 100,	//35
										 50,
										 50};
	/// <summary>
	/// Вспомогательная таблица - стоимость амулета, чем выше, тем более ценный и полезных эффект дает
	/// </summary>
	public static float[] costChange = new float[]{0.4f,
													0.2f,
													0.5f,
													1.5f,
													0.8f,
													3f,	//5
													0.3f,
													0.2f,
													2f,
													1f,
													0.4f,	//10
													0.2f,
													0.6f,
													0.3f,
													0.3f,
													0.2f,	//15
													0.7f,
													1f,
													0.4f,
													1.5f,
													0.8f,	//20
													0.4f,
													0.2f,
													0.5f,
													1f,
													0.4f,	//25
													1f,
													1f,
													0.3f,
													2f,
													0.2f,	//30
													0.5f,
													0.5f,
													0.2f,
													0.1f,
													0.2f,	//35
													0.1f,
													0.5f};

	/// <summary>
	/// Метод применяющий параметры эффекта к ItemEffects при чтении из бд
	/// </summary>
	public static updateSumObjectOnStart[] prestartUpdate = new updateSumObjectOnStart[]{
														delegate (ItemsEffects t, object o)
														{															
															// Delegates sit at the same position as their effect
															// id, so this entry applies effect 0. Flag effects
															// ignore the parameter object entirely.
															t.wormAndSpiderImunity = true;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.wormAndSpiderWeaknes = true;
														},
														delegate (ItemsEffects t, object o)
														{													
															// Keeps the strongest speed bonus rather than
															// stacking: items with 1.05 and 1.08 leave speedUp
															// at 1.08. A parameter that is not a boxed float,
															// such as null, is skipped.
															if ( o is float && t.speedUp<(float)o)
															{
																t.speedUp = (float)o;
															}													
														},
														delegate (ItemsEffects t, object o)
														{													
															// The parameter is a slowdown fraction: 0.05 gives
															// speedDown 0.95. The smallest resulting factor
															// wins, so items of 0.03 and 0.08 leave 0.92 rather
															// than multiplying.
															if (o is float && t.speedDown > (1f-(float)o))
															{
																t.speedDown = (1f-(float)o);
															}		
														},
														delegate (ItemsEffects t, object o)
														{													
															t.pyromatic = true;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.isGreed = true;
														},
														delegate (ItemsEffects t, object o)
														{													
															
														},
														delegate (ItemsEffects t, object o)
														{													
															t.replaceObstacles = true;
														},		
														delegate (ItemsEffects t, object o)
														{													
															
														},
														delegate (ItemsEffects t, object o)
														{													
															// Assigns a fixed 0.5 instead of accumulating, so
															// several such items count once; effect 10 is
															// excluded alongside it by denyTogether.
															t.fireDown = 0.5f;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.fireAdd = 0.5f;
														},	
														delegate (ItemsEffects t, object o)
														{													
															
														},
														delegate (ItemsEffects t, object o)
														{													
															// Unlike most entries this adds per item: two
															// effect-12 items give itemSpawnRateMultiplay 2.0,
															// while one effect-12 and one effect-13 item cancel
															// back to 1.
															t.itemSpawnRateMultiplay += 0.5f;
														},		
														delegate (ItemsEffects t, object o)
														{													
															t.itemSpawnRateMultiplay -= 0.5f;
														},
														delegate (ItemsEffects t, object o)
														{													
															// Fixed assignment like the fire entries;
															// poisonStreange becomes 0.5 when only this effect
															// is present.
															t.poisonDown = 0.5f;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.poisonAdd = 0.5f;
														},
														delegate (ItemsEffects t, object o)		
														{
															// Largest regeneration parameter wins; with the
															// value tables this is 1 or 2 for low tiers and up
															// to 3 for tier 5 and above.
															if ( o is float && t.regenPower<(float)o)
															{
																t.regenPower = (float)o;
															}															
														},
														delegate (ItemsEffects t, object o)
														{
															// Keeps the largest damage penalty; damageMult
															// subtracts it from 1.
															if (o is float && t.damageDown < (float)o)		
															{
																t.damageDown = (float)o;
															}		
														},
														delegate (ItemsEffects t, object o)
														{
															if (o is float && t.damageAdd < (float)o)
															{
																t.damageAdd = (float)o;
															}														
														},
														delegate (ItemsEffects t, object o)
														{													
															
														},
														delegate (ItemsEffects t, object o)
														{													
															// Each effect-20 item lowers manaToGainDiff by one
															// and each effect-21 item raises it, so the field is
															// a net count.
															t.manaToGainDiff--;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.manaToGainDiff++;
														},
														delegate (ItemsEffects t, object o)
														{													
															
														},
														delegate (ItemsEffects t, object o)
														{													
															
														},
														delegate (ItemsEffects t, object o)
														{													
															// Largest stone-damage penalty wins, for example
															// 0.33 over 0.25.
															if (o is float && t.stoneDamageDown < (float)o)
															{
																t.stoneDamageDown = (float)o;
															}
														},
														delegate (ItemsEffects t, object o)
														{													
															
														},															
														delegate (ItemsEffects t, object o)
														{													
															t.bombShiels = true;
														},
														delegate (ItemsEffects t, object o)			
														{
															// Keeps the largest bomb-damage penalty, same rule
															// as stoneDamageDown.
															if (o is float && t.bombDamageDown < (float)o)
															{
																t.bombDamageDown = (float)o;
															}																
														},
														delegate (ItemsEffects t, object o)
														{
															// Compares against the negated parameter and stores
															// it negated: parameter 2 gives degenPower -2, and a
															// later parameter 1 is ignored because -2 is already
															// lower than -1.
															if (o is float && t.degenPower >- (float)o)
															{
																t.degenPower = -(float)o;
															}
														},
														delegate (ItemsEffects t, object o)
														{													
															t.firstReviveFree = true;
														},
														delegate (ItemsEffects t, object o)
														{												
															t.spiderWebImunity = true;
														},
														delegate (ItemsEffects t, object o)
														{
															// Largest bomb bonus wins; bombDemageMult adds it to
															// 1.
															if (o is float && t.bombDamageAdd < (float)o)
															{
																t.bombDamageAdd = (float)o;
															}
														},
														delegate (ItemsEffects t, object o)
														{
															// Largest stone bonus wins; the result feeds
															// stoneDemageMult.
															if (o is float && t.stoneDamageAdd < (float)o)
															{
																t.stoneDamageAdd = (float)o;
															}													
														},
														delegate (ItemsEffects t, object o)
														{													
															// Effects 33 and 34 move laserChange in opposite
															// directions; denyTogether lists each against the
															// other.
															t.laserChange--;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.laserChange++;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.robotChange--;
														},
														delegate (ItemsEffects t, object o)
														{													
															t.robotChange++;
														},
														delegate (ItemsEffects t, object o)
														{													
															// Last entry, id 37; the array must stay in the same
															// order and length as the other id-indexed tables.
															t.clearingBlast = true;
														} 
													};


	/// <summary>
	/// Вспомогательная таблица - размер шага квантования (округления), используется для 
	/// числовых параметров
	/// </summary>
	public static float[] stepSizes = new float[]{-1f,
												-1f,
												100f,
												100f,
												-1f,
												-1f,	//5
												1f,
												-1f,
												-1f,
												-1f,
												-1f,	//10
												100f,
												-1f,
												-1f,
												-1f,
												-1f,	//15
												1f,
												100f,
												100f,
												1f,
												-1f,	//20
												-1f,
												1f,
												1f,
												100f,
												1f,		//25
												-1f,
												100f,
												1f,
												-1f,
												-1f,	//30
												100f,
												100f,
												-1f,
												-1f,
												 -1f,	//35
												 -1f,
												 -1f
												};

	/// <summary>
	/// Вспомогательная таблица - минимальное значение эффекта
	/// в таблице аналогично округлению структура хранит сдвиги только для числовых значений, для остальных типов
	/// данные в это таблице просто игнорируются
	/// </summary>		
	public static float[][] minEffect = new float[][]{	new float[] {-1},
														new float[] {-1},
														new float[] {1.05f},
														new float[] {0.03f},
														new float[] {-1},
														new float[] {-1},		//5
														new float[] {1,1,2,3,4,5},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},		//10
														new float[] {0.01f},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},		//15
														new float[] {1,1,2,2,2,2},
														new float[] {0.08f},
														new float[] {0.05f},
														new float[] {1},
														new float[] {-1},		//20
														new float[] {-1},
														new float[] {1,1,2,3,4,5},
														new float[] {1,2,3,4,5,6},
														new float[] {0.25f},
														new float[] {1,2,3,4,5,6},	//25
														new float[] {-1},
														new float[] {0.25f},
														new float[] {1,1,2,2,2,2},
														new float[] {-1},
														new float[] {-1},		//30
														new float[] {0.25f},
														new float[] {0.25f},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},		//35
														new float[] {-1},
														new float[] {-1}};

	/// <summary>
	/// Вспомогательная таблица - максимальное значение эффекта
	/// </summary>
	public static float[][] maxEffect = new float[][]{	new float[] {-1},
														new float[] {-1},
														new float[] {1.1f},
														new float[] {0.08f},
														new float[] {-1},
														new float[] {-1},				//5
														new float[] {1,1,2,3,4,5},
														new float[] {0.5f},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},				//10
														new float[] {0.1f},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},				//15
														new float[] {1,1,2,2,2,3},
														new float[] {0.13f},
														new float[] {0.1f},
														new float[] {5,4,3,2,2,2},
														new float[] {-1},				//20
														new float[] {-1},
														new float[] {1,1,2,3,4,5},
														new float[] {1,2,3,4,5,6},
														new float[] {0.33f},
														new float[] {1,2,3,4,5,6},		//25
														new float[] {-1},
														new float[] {0.33f},
														new float[] {1,1,2,2,2,2},
														new float[] {-1},
														new float[] {-1},				//30
														new float[] {0.33f},
														new float[] {0.33f},
														new float[] {-1},
														new float[] {-1},
														new float[] {-1},				//35
														new float[] {-1},
														new float[] {-1}};

	/// <summary>
	/// Проверяет, что эффект testId не запрещен вместе с эффектом forId (-1 - нет эффекта)
	/// </summary>
	private static bool notDenayed(int testId, int forId)
	{
		// The caller passes -1 when no earlier effect constrains the choice.
		if (testId == -1)
		{
			return true;
		}
		// Only forId's own list is searched, so a pair blocks in both directions only when each
		// list names the other. For example, 11 lists 28 but 28 lists only 16.
		foreach (int denied in denyTogether[forId])
		{
			if (denied == testId)
			{
				return false;
			}
		}
		// Reached when forId's list is empty or does not contain testId.
		return true;
	}

	/// <summary>
	/// Список доступных эффектов: пары (id эффекта, накопленная сумма шансов выпадения)
	/// </summary>
	public static List<Tuple<int, int>> getAllTypeEffect(int itemLevel, bool positive, int denyNum1, int denyNum2, int category, float quality)
	{
		// Pairs of effect id and running total of weights, in increasing id order.
		List<Tuple<int, int>> result = new List<Tuple<int, int>>();
		int chanceSum = 0;
		// The loop bound is isPositive.Length, while every other table is read at the same id.
		// Each of them therefore needs at least that many entries, or an index exception is
		// thrown.
		for (int id = 0; id < isPositive.Length; id++)
		{
			if (isPositive[id] != positive)
			{
				continue;
			}
			// Effect 11 is skipped for items of level 5 or lower, whatever the other tables say.
			if (id == 11 && itemLevel <= 5)
			{
				continue;
			}
			// The lower bound is inclusive and the upper bound exclusive. Effect 8, with toLevel
			// 30, is offered at level 29 but not at 30; int.MinValue and int.MaxValue mean no
			// limit.
			bool levelOk = fromLevel[id] <= itemLevel && toLevel[id] > itemLevel;
			// Rejects a candidate equal to an excluded id or listing one in its own deny list.
			// With denyNum1 = 17, candidate 17 fails on equality and 18 fails because its list
			// contains 17. Passing -1 for both disables the check.
			bool notDenied = id != denyNum1 && notDenayed(denyNum1, id) && id != denyNum2 && notDenayed(denyNum2, id);
			// category is a bit position, not a flag value. Category 1 gives mask 2 (PICKAXE), so
			// effect 37 (PICKAXE only) passes and effect 16 (HELMET|CLOTHES, 5) fails; positions 6
			// and above match nothing, because ALL is 63.
			bool categoryOk = ((1 << category) & (int)allowForCategory[id]) > 0;
			// Only effect 29 has a nonzero quality floor (0.8); all others pass for any quality of
			// at least 0.
			if (levelOk && notDenied && allowed[id] && categoryOk && quality >= qualityMinLimit[id])
			{
				// Running sum: if only ids 3 (weight 100) and 4 (weight 40) pass, the list is
				// (3,100),(4,140). A zero-weight id repeats the previous total.
				chanceSum += chanceToGen[id];
				result.Add(new Tuple<int, int>(id, chanceSum));
			}
		}
		// May be empty when no id passes every check.
		return result;
	}

	/// <summary>
	/// Значение параметра эффекта по качеству и требуемому уровню вещи (границы берутся по десяткам уровней)
	/// </summary>
	private static object getRandomByIdAndVal(int id, float val, int n)
	{
		// Ten levels per tier: level 37 is tier 3. Negative levels are held at tier 0.
		int tier = Mathf.Max(n / 10, 0);
		// Indexes are clamped separately, so one-entry bounds serve every level and six-entry
		// bounds stop growing at tier 5 (level 50 and up). For id 19 at level 15: min index 0
		// gives 1, max index 1 gives 4, and quality 0.6 gives 2.8, rounded to 3.
		int minIndex = Mathf.Min(tier, minEffect[id].Length - 1);
		int maxIndex = Mathf.Min(tier, maxEffect[id].Length - 1);
		// Argument order is max, step, quality, then min.
		return returnInLimit(maxEffect[id][maxIndex], stepSizes[id], val, minEffect[id][minIndex]);
	}

	/// <summary>
	/// Делегат-заглушка для эффектов без параметров
	/// </summary>
	private static object returnNull(float val, int n)
	{
		// Used for effects whose update delegate needs no parameter; getEffectString then formats
		// without arguments.
		return null;
	}

	/// <summary>
	/// Интерполяция между минимумом и максимумом по качеству с округлением
	/// </summary>
	private static object returnInLimit(float limit, float roundMultiplayer, float quality, float minVal)
	{
		// Linear blend from minVal at quality 0 to limit at quality 1, rounded to
		// 1/roundMultiplayer. For id 2 (1.05 to 1.1, step 100) at quality 0.4, 1.07 times 100 is
		// 107, giving 1.07.
		float value = Mathf.Round((minVal + (limit - minVal) * quality) * roundMultiplayer) / roundMultiplayer;
		// Only the lower bound is enforced; a quality above 1 can push the value past limit.
		if (value < minVal)
		{
			value = minVal;
		}
		// Returned boxed as float, which is the type the update delegates test for with "is
		// float".
		return value;
	}

	/// <summary>
	/// делегаты инициализации настроек эффекта
	/// </summary>
	public static genegateObjectForEffect[] getEffectObject = new genegateObjectForEffect[]{returnNull,
																							returnNull,
																							(float f, int n)=>{return getRandomByIdAndVal(2,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(3,f,n);},
																							returnNull,
																							returnNull,	//5
																							(float f, int n)=>{return getRandomByIdAndVal(6,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(7,f,n);},
																							returnNull,
																							returnNull,
																							returnNull,	//10
																							(float f, int n)=>{return getRandomByIdAndVal(11,f,n);},
																							returnNull,
																							returnNull,
																							returnNull,
																							returnNull,	//15
																							(float f, int n)=>{return getRandomByIdAndVal(16,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(17,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(18,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(19,f,n);},
																							returnNull,	//20
																							returnNull,
																							(float f, int n)=>{return getRandomByIdAndVal(22,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(23,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(24,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(25,f,n);},	//25
																							returnNull,
																							(float f, int n)=>{return getRandomByIdAndVal(27,f,n); },
																							(float f, int n)=>{return getRandomByIdAndVal(28,f,n); },
																							returnNull,
																							returnNull,	//30
																							(float f, int n)=>{return getRandomByIdAndVal(31,f,n);},
																							(float f, int n)=>{return getRandomByIdAndVal(32,f,n);},
																							returnNull,
																							returnNull,
																							returnNull,	//35
																							returnNull,
																							returnNull};
	/// <summary>
	/// делегаты для hard кода эффектов - по идее это не нужно, но когда делал систему - недодумал, а потом переделывать было лень
	/// </summary>
	public delegate void updateSumObjectOnStart(ItemsEffects toUpdate, object effectParams);
	/// <summary>
	/// Builds an effect's parameter from quality and required item level. The getEffectObject
	/// entries return either null or a boxed float from getRandomByIdAndVal.
	/// </summary>
	public delegate object genegateObjectForEffect(float quality, int itemLevelRequirment);

	//НИЧЕГО НЕ ИЗМЕНЯТЬ В ЭТОМ КОДЕ
	/// <summary>
	/// Функция для наименования эффекта - данные извлекаются из string таблиц
	/// </summary>
	public static string getEffectString(int id, object objs)
	{
		
		// The key is built with a custom numeric format whose quoted part is literal, so id 5
		// becomes EFFECT_DESC_5. With no parameter, the localized text is returned unformatted.
		if (objs==null)
		{			
			return Language.Get(id.ToString("'EFFECT_DESC_'0"));						
		} else if (objs is object[])
		{
			// An object array is spread over placeholders {0}, {1} and so on, instead of filling
			// only {0}.
			return string.Format(Language.Get(id.ToString("'EFFECT_DESC_'0")),(object[])objs);
		} else {
			// A single value, such as the boxed float from getEffectObject, fills {0}.
			return string.Format(Language.Get(id.ToString("'EFFECT_DESC_'0")),objs);
		}
	}

	/// <summary>
	/// специввльноее наименование паараметра эффекта
	/// </summary>
	public static string getAutoEffectString(int id)
	{
		// Same key scheme with an AUTO part: id 3 gives EFFECT_DESC_AUTO_3.
		return Language.Get(id.ToString("'EFFECT_DESC_AUTO_'0"));
	}
	
	/// <summary>
	/// Категории вещщей, к которым применимы эффекты
	/// </summary>
	[System.Flags]
	public enum CategoryFlag {
		/// <summary>
		/// getAllTypeEffect tests these with 1 &lt;&lt; category, so HELMET through LANTERN
		/// correspond to category positions 0 through 5.
		/// </summary>
		NONE = 0,
		HELMET = 1,
		PICKAXE = 2,
		CLOTHES = 4,
		MAGIC = 8,
		RING = 16,
		LANTERN = 32,
		/// <summary>
		/// Equals 1+2+4+8+16+32, every category bit, so an ALL entry passes the category check for
		/// any category position from 0 to 5.
		/// </summary>
		ALL = 63
	};
}
