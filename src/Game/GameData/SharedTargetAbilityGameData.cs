/*
 * Ability data that adds a SharedTargetAbilityComponent on top of GenericAbilityGameData and
 * exposes that component's ShareTarget value. AssignComponentLinks links the component, falling
 * back to its Empty when it is missing. Empty gives a placeholder of this type that is created
 * once.
 */
using Onyx;

namespace Game.GameData
{
	public class SharedTargetAbilityGameData : GenericAbilityGameData 
	{
		public const string DataTypeID = "b237c4ee-f29d-4355-aaf0-8dfcbb7050fc";
		public const string BundleName = "abilities";

		private static SharedTargetAbilityGameData s_empty;

		public SharedTargetAbilityGameData() : base() { }

		/// <summary>
		/// Built and initialised on the first read, then reused for every later read.
		/// </summary>
		public static SharedTargetAbilityGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new SharedTargetAbilityGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public SharedTargetAbilityComponent SharedTargetAbilityComponent { get; private set; }
		public ShareTargetTypes ShareTarget
		{
			get
			{
				return SharedTargetAbilityComponent.ShareTarget;
			}
		}

		/// <summary>
		/// Base linking runs before the lookup. A missing or wrong-typed component is replaced by
		/// SharedTargetAbilityComponent.Empty, so ShareTarget can still be read.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.SharedTargetAbilityComponent = GetComponent(typeof(SharedTargetAbilityComponent)) as SharedTargetAbilityComponent;
			if (this.SharedTargetAbilityComponent == null)
			{
				this.SharedTargetAbilityComponent = Game.GameData.SharedTargetAbilityComponent.Empty;
			}

		}
	}
} // namespace Game.GameData
