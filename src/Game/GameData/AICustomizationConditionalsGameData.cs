/*
 * Reads a list of conditional scripts for AI customization from an attached
 * AICustomizationConditionalsComponent. AssignComponentLinks looks up that component and falls
 * back to the component's shared Empty instance when none is attached. After that, Conditionals
 * never reads through a null component. Empty and Instance are lazily filled statics, and Instance
 * caches the first object of this type that ResourceManager returns.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class AICustomizationConditionalsGameData : GameDataObject
	{
		public const string DataTypeID = "922852d2-5f5c-4671-895a-2db8c01d6102";
		public const string BundleName = "gui";

		private static AICustomizationConditionalsGameData s_empty;
		public static AICustomizationConditionalsGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AICustomizationConditionalsGameData();
					// The placeholder is built and initialized on first access only, then the same
					// object is handed to every later caller.
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AICustomizationConditionalsGameData()
		{
		}

		private static AICustomizationConditionalsGameData s_instance;
		public static AICustomizationConditionalsGameData Instance
		{
			get
			{
				if (s_instance == null)
				{
					// If ResourceManager returns null, the cache stays null and the next access
					// asks again.
					s_instance = ResourceManager.GetFirstGameDataObject<AICustomizationConditionalsGameData>();
				}
				return s_instance;
			}
		}

		public AICustomizationConditionalsComponent AICustomizationConditionalsComponent
		{
			get;
			private set;
		}

		public PlayerUsableScript[] Conditionals
		{
			get
			{
				// Throws if read before AssignComponentLinks has run, because the component
				// property is still null until then.
				return AICustomizationConditionalsComponent.Conditionals;
			}
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			AICustomizationConditionalsComponent = GetComponent(typeof(AICustomizationConditionalsComponent)) as AICustomizationConditionalsComponent;

			if (AICustomizationConditionalsComponent == null)
			{
				AICustomizationConditionalsComponent = GameData.AICustomizationConditionalsComponent.Empty;
			}
		}
	}
}
