/*
 * Holds a flat set of character tuning values (integers, floats, two arrays of nested records and
 * one enum) that are filled from a single JSON object. Parse reads tokens forward and compares
 * each property name against a fixed chain of keys. When a key matches, it reads the value that
 * follows straight into the matching property, and it stops at the object's closing brace. Empty
 * hands out one lazily built instance that every caller shares, with all values left at their type
 * defaults.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class CharacterStatsSettingsComponent : GameDataComponent
	{
		
		/// <summary>
		/// Scalar settings have private setters, so after loading only this class can change them.
		/// A key that is absent from the JSON leaves its property untouched, which is 0 on a new
		/// instance.
		/// </summary>
		public int						BasePlayerLevelCap						{ get; private set; }
		public int						MaxCharacterLevel						{ get; private set; }
		public int						AttributeAverage						{ get; private set; }
		public float					MaxPerceptionDistance					{ get; private set; }
		public float					MaxStealthRadius						{ get; private set; }
		public int						MaxDetectionRange						{ get; private set; }
		public float					DefaultWalkSpeed						{ get; private set; }
		public float					DefaultRunSpeed							{ get; private set; }
		public float					DefaultAnimalCompanionWalkSpeed			{ get; private set; }
		public float					DefaultAnimalCompanionRunSpeed			{ get; private set; }
		public float					CombatHealthRechargeRate				{ get; private set; }
		public float					NormalHealthRechargeRate				{ get; private set; }
		public float					HealthRechargeDelay						{ get; private set; }
		public float					ModalRecoveryTime						{ get; private set; }
		/// <summary>
		/// Unlike the scalars, this array has a public setter, so any holder of the instance can
		/// replace it, including holders of the shared Empty. It stays null until Parse meets its
		/// key.
		/// </summary>
		public RaceScaleData[]			GlobalRaceScale															{ get; set; }
		public int						DefaultEnemiesToFlank					{ get; private set; }
		public float					AttributeHealthMultiplier				{ get; private set; }
		public int						AttributeDefenseAdjustment				{ get; private set; }
		public int						AttributeDeflectionAdjustment			{ get; private set; }
		public int						AttributeAccuracyAdjustment				{ get; private set; }
		public float					AttributeDamageMultiplier				{ get; private set; }
		public float					AttributeAttackSpeedMultiplier			{ get; private set; }
		public float					AttributeDurationMultiplier				{ get; private set; }
		public float					AttributeIncomingHostileEffectDuationMultiplier{ get; private set; }
		public float					AttributeAreaMultiplier					{ get; private set; }
		public float					IngestibleDurationMultiplier			{ get; private set; }
		public int						MaxAttributeScore						{ get; private set; }
		public int						PersonalInventorySize					{ get; private set; }
		public int						BaseQuickbarSize						{ get; private set; }
		public int						BaseWeaponSets							{ get; private set; }
		/// <summary>
		/// Public setter and null-until-parsed, the same as GlobalRaceScale.
		/// </summary>
		public DifficultyStatAdjustments[] EnemyDifficultyAdjustments											{ get; set; }
		public int	LevelScalingArmorLevelIncrement		{get;private set;}
		public int	LevelScalingArmorModifier			{get;private set;}
		public int	LevelScalingPenetrationLevelIncrement	{get;private set;}
		public int	LevelScalingPenetrationModifier		{get;private set;}
		/// <summary>
		/// Read from a JSON string that names a ConsumableUsageType member. Until then it holds the
		/// enum's zero value.
		/// </summary>
		public ConsumableUsageType							PowerPoolUsageType { get; private set; }
		
		static CharacterStatsSettingsComponent s_empty;
		/// <summary>
		/// The first access builds the instance and runs the inherited InitEmptyComponent, since
		/// this class has no override of its own. Every later access returns that same object, so a
		/// write through its public array setters is seen by all users of Empty.
		/// </summary>
		public static CharacterStatsSettingsComponent Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new CharacterStatsSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		/// <summary>
		/// Each Read advances one token. On a PropertyName, the matching branch consumes the value
		/// itself with a ReadAs call, so the next Read lands on the following property name. If the
		/// input runs out before an EndObject, Read returns false and the loop ends without an
		/// error. A name that matches no branch assigns nothing.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					// string.Equals is ordinal and case-sensitive, so a property and its JSON key
					// must be renamed together with identical spelling and casing; for example,
					// "baseplayerlevelcap" would be ignored.
					if(propertyName.Equals("BasePlayerLevelCap"))
					{
						// ReadAsInt32 yields a null int? for a JSON null, and .Value then throws
						// InvalidOperationException. Every integer key in this method therefore
						// needs a numeric value.
						this.BasePlayerLevelCap						= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("MaxCharacterLevel"))
					{
						this.MaxCharacterLevel						= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("AttributeAverage"))
					{
						this.AttributeAverage						= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("MaxPerceptionDistance"))
					{
						// Floats are read as decimal and then narrowed. For example, 0.1 is stored
						// as the nearest float, about 0.100000001. A JSON null throws on .Value,
						// just as it does for the integers.
						this.MaxPerceptionDistance					= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("MaxStealthRadius"))
					{
						this.MaxStealthRadius						= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("MaxDetectionRange"))
					{
						this.MaxDetectionRange						= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("DefaultWalkSpeed"))
					{
						this.DefaultWalkSpeed						= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("DefaultRunSpeed"))
					{
						this.DefaultRunSpeed						= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("DefaultAnimalCompanionWalkSpeed"))
					{
						this.DefaultAnimalCompanionWalkSpeed		= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("DefaultAnimalCompanionRunSpeed"))
					{
						this.DefaultAnimalCompanionRunSpeed			= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("CombatHealthRechargeRate"))
					{
						this.CombatHealthRechargeRate				= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("NormalHealthRechargeRate"))
					{
						this.NormalHealthRechargeRate				= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("HealthRechargeDelay"))
					{
						this.HealthRechargeDelay					= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("ModalRecoveryTime"))
					{
						this.ModalRecoveryTime						= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("GlobalRaceScale"))
					{
						// Reading the array is handed to GameDataObject.ParseArray, and this loop
						// resumes from whatever token that call leaves next.
						this.GlobalRaceScale						= GameDataObject.ParseArray<RaceScaleData>(jsonReader);
					}
					else if(propertyName.Equals("DefaultEnemiesToFlank"))
					{
						this.DefaultEnemiesToFlank					= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("AttributeHealthMultiplier"))
					{
						this.AttributeHealthMultiplier				= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("AttributeDefenseAdjustment"))
					{
						this.AttributeDefenseAdjustment				= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("AttributeDeflectionAdjustment"))
					{
						this.AttributeDeflectionAdjustment			= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("AttributeAccuracyAdjustment"))
					{
						this.AttributeAccuracyAdjustment			= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("AttributeDamageMultiplier"))
					{
						this.AttributeDamageMultiplier				= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("AttributeAttackSpeedMultiplier"))
					{
						this.AttributeAttackSpeedMultiplier			= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("AttributeDurationMultiplier"))
					{
						this.AttributeDurationMultiplier			= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("AttributeIncomingHostileEffectDuationMultiplier"))
					{
						this.AttributeIncomingHostileEffectDuationMultiplier	= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("AttributeAreaMultiplier"))
					{
						this.AttributeAreaMultiplier				= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("IngestibleDurationMultiplier"))
					{
						this.IngestibleDurationMultiplier			= (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(propertyName.Equals("MaxAttributeScore"))
					{
						this.MaxAttributeScore						= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("PersonalInventorySize"))
					{
						this.PersonalInventorySize					= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("BaseQuickbarSize"))
					{
						this.BaseQuickbarSize						= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("BaseWeaponSets"))
					{
						this.BaseWeaponSets							= jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("EnemyDifficultyAdjustments"))
					{
						this.EnemyDifficultyAdjustments				= GameDataObject.ParseArray<DifficultyStatAdjustments>(jsonReader);
					}
					else if(propertyName.Equals("LevelScalingArmorLevelIncrement"))
					{
						this.LevelScalingArmorLevelIncrement		=jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("LevelScalingArmorModifier"))
					{
						this.LevelScalingArmorModifier				=jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("LevelScalingPenetrationLevelIncrement"))
					{
						this.LevelScalingPenetrationLevelIncrement	=jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("LevelScalingPenetrationModifier"))
					{
						this.LevelScalingPenetrationModifier		=jsonReader.ReadAsInt32().Value;
					}	
					else if(propertyName.Equals("PowerPoolUsageType"))
					{
						// Enum.Parse here is case-sensitive and throws ArgumentException for a
						// string that names no member. It throws ArgumentNullException for a JSON
						// null. A numeric string such as "1" is also accepted and cast as is.
						PowerPoolUsageType = (ConsumableUsageType)(Enum.Parse(typeof(ConsumableUsageType),jsonReader.ReadAsString()));				
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					// Returning here leaves the reader on this object's closing brace, so the
					// caller continues from the token after it.
					return;
				}
			}
		}
	}
}
