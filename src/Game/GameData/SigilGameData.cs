/*
 * Holds a sigil definition: range, pulse time, activation prerequisites, linked ability and ward
 * item, death effects, and whether it must die for combat to end. Each property forwards to the
 * SigilComponent that AssignComponentLinks sets, using the component type's Empty when the object
 * has none. That method must therefore run before any property is read.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class SigilGameData : GameDataObject
	{
		public const string DataTypeID = "ed8af91b-f11f-4a6f-83d1-853ce62c5b4e";
		public const string BundleName = "characters";

		private static SigilGameData s_empty = null;
		public static SigilGameData Empty
		{
			get
			{
				if (null == s_empty)
				{
					s_empty = new SigilGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Null until AssignComponentLinks runs.
		/// </summary>
		public SigilComponent SigilComponent { get; private set; }
		public float Range
		{
			get
			{
				return this.SigilComponent.Range;
			}
		}
		public float PulseTime
		{
			get
			{
				return this.SigilComponent.PulseTime;
			}
		}
		public PrerequisiteData ActivationPrerequisites
		{
			get
			{
				return this.SigilComponent.ActivationPrerequisites;
			}
		}
		public GenericAbilityGameData Ability
		{
			get
			{
				return this.SigilComponent.Ability;
			}
		}
		public Guid AbilityID
		{
			get
			{
				return this.SigilComponent.AbilityID;
			}
		}
		public ItemGameData WardItem
		{
			get
			{
				return this.SigilComponent.WardItem;
			}
		}
		public Guid WardItemID
		{
			get
			{
				return this.SigilComponent.WardItemID;
			}
		}
		public SigilEffects[] DeathEffects
		{
			get
			{
				return this.SigilComponent.DeathEffects;
			}
		}
		public bool MustDieForCombatToEnd
		{
			get
			{
				return this.SigilComponent.MustDieForCombatToEnd;
			}
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.SigilComponent = this.GetComponent(typeof(SigilComponent)) as SigilComponent;
			// A missing sigil component is replaced instead of left null, because the properties
			// above dereference it without checks.
			if (null == this.SigilComponent)
			{
				this.SigilComponent = GameData.SigilComponent.Empty;
			}
		}
	}
}
