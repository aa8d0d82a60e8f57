/*
 * Keeps the miner's saved base health and magic and whether a level-up reward is pending, and
 * turns them into the values used for one dig. setMinerAttributesForStartGame adds the equipment
 * modifiers to the bases into digHealth and digMagic, which getMagicDuration and other code read
 * during the dig. It has to run before those values are used. A null saved object loads fresh
 * defaults of 20 health and 10 magic.
 */
using System;
using UnityEngine;

public class AttributeManager : InGameSerializedSingleton<AttributeManager>
{
	public const int baseHealth = 20;
	public const int baseMagic = 10;
	// Each point of magic makes the magic last one percent longer.
	public const float magicDurationPerPoint = 0.01f;

	[HideInInspector]
	public int digHealth;
	[HideInInspector]
	public int digMagic;

	private AttributeData attributeData;

	public int Health
	{
		get { return attributeData.health; }
		set { attributeData.health = value; }
	}

	public int Magic
	{
		get { return attributeData.magic; }
		set { attributeData.magic = value; }
	}

	public bool LevelUpRewardToAdd
	{
		get { return attributeData.levelUpRewardToAdd; }
		set { attributeData.levelUpRewardToAdd = value; }
	}

	public string[] skillDescriptions
	{
		get
		{
			string[] names = Enum.GetNames(typeof(SkillDescriptionHolder.skillEnum));
			string[] result = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				// Each skill enum name becomes a localisation key, so the result follows the
				// enum's order.
				result[i] = Language.Get("SKILL_DESCRIPTION_" + names[i]);
			}
			return result;
		}
	}

	public void setMinerAttributesForStartGame()
	{
		EquipmentInventory.StatsHolder modifiers = EquipmentInventory.Instance.getActualStatsModifiers();
		digHealth = Health + modifiers.health;
		digMagic = Magic + modifiers.magic;
	}

	public float getMagicDuration(float baseDuration)
	{
		// With a base of 3 seconds and digMagic 25 this gives 3 × 1.25 = 3.75 seconds.
		return baseDuration * (1f + digMagic * magicDurationPerPoint);
	}

	public void saveImmediately()
	{
		Save();
	}

	public class AttributeData
	{
		public int health;
		public int magic;
		public bool levelUpRewardToAdd;

		public AttributeData()
		{
			health = baseHealth;
			magic = baseMagic;
			levelUpRewardToAdd = false;
		}
	}

	public override Type SerializeType
	{
		get { return typeof(AttributeData); }
	}

	public override object SerializedObject
	{
		get { return attributeData; }
		set
		{
			if (value == null)
			{
				attributeData = (AttributeData)EmptySerializedObject;
			}
			else
			{
				attributeData = (AttributeData)value;
			}
		}
	}

	public override object EmptySerializedObject
	{
		get { return new AttributeData(); }
		set { }
	}
}
