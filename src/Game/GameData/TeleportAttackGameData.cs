/*
 * Extends attack ability data with a teleport component that supplies two flags: skip the raycast
 * and mark the move as retreating. When component links are assigned, the base attack links come
 * first, then the teleport component is attached, with a shared empty component as the fallback.
 */
namespace Game.GameData
{
	using Onyx;
	using UnityEngine;

	public class TeleportAttackGameData : AttackAbilityGameData 
	{
		public const string DataTypeID = "1d7bfda0-6a63-4659-b117-a3bdd2ee656a";
		/// <summary>
		/// The "new" keyword hides the bundle name constant inherited from the base attack data.
		/// </summary>
		public new const string BundleName = "attacks";
		private static TeleportAttackGameData s_empty;
		public static TeleportAttackGameData Empty 
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new TeleportAttackGameData();

					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public TeleportAttackComponent TeleportAttackComponent { get; private set; }
		public bool SkipRaycast { get { return TeleportAttackComponent.SkipRaycast; } }
		public bool Retreating { get { return TeleportAttackComponent.Retreating; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			// A missing component is replaced by the shared empty one, so both flags can still be
			// read.
			TeleportAttackComponent = GetComponent( typeof(TeleportAttackComponent) ) as TeleportAttackComponent;
			
			if(TeleportAttackComponent == null)
			{
				TeleportAttackComponent = GameData.TeleportAttackComponent.Empty;	
			}
		}
	}
}
