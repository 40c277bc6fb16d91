/*
 * Tracks which promotional rewards have already been handed out, so each one is granted only once
 * per saved game. After every level load except the main menu, and on an explicit Activate call,
 * it walks all promotional item collection data and puts the items of any collection not yet
 * recorded into the player's stash. ActivateCosmicCode matches a typed code against the
 * CosmicPromos list and gives that entry's item once, recording the item's ID. Both ID lists live
 * in a nested data object and are saved as a count followed by GUIDs in binary, or as JSON arrays.
 * Version 1 saves carry only the claimed pet list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class PromotionalUnlockTracker : SingletonBehavior<PromotionalUnlockTracker>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID =
			new Guid( "df9544db-90f1-4f27-ad6d-53ac152a3743" );
		
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}
		
		/// <summary>
		/// Holds the version passed to the last Load call and is used only to pick the matching
		/// loader.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion = 0;
		/// <summary>
		/// Version 2 saves the bundle list after the pet list, so raising this value needs a
		/// matching case in Load.
		/// </summary>
		public const int SaveVersion = 2;
		
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Both lists are marked NonSerialized, so attribute-driven serialization skips them and
		/// only the hand-written Save and Load formats carry them.
		/// </summary>
		[Serializable]
		private class PersistentData 
		{
			[NonSerialized]
			public List<Guid> m_claimedPetCodes = new List<Guid>();
			[NonSerialized]
			public List<Guid> m_grantedScavengerBundles = new List<Guid>();
		}

		/// <summary>
		/// Code is compared case-insensitively in ActivateCosmicCode, and Tag is never read by the
		/// shown code.
		/// </summary>
		[Serializable]
		public class CosmicPetPromo
		{
			public string Tag;
			public string Code;
			public ItemGameDataReference ItemReference;
		}

		[HideInInspector]
		private PersistentData m_persistentPromotionalUnlockTracker = new PersistentData();
		/// <summary>
		/// The setter replaces the list object inside the nested data, so the next Save writes
		/// whatever list was assigned.
		/// </summary>
		public List<Guid> m_claimedPetCodes
		{
			get
			{
				return m_persistentPromotionalUnlockTracker.m_claimedPetCodes;
			}
			set
			{
				m_persistentPromotionalUnlockTracker.m_claimedPetCodes = value;
			}
		}
		public List<Guid> m_grantedScavengerBundles
		{
			get
			{
				return m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles;
			}
			set
			{
				m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles = value;
			}
		}

		/// <summary>
		/// ActivateCosmicCode searches this list in order, and only the first entry whose Code
		/// matches is used.
		/// </summary>
		public List<CosmicPetPromo> CosmicPromos = new List<CosmicPetPromo>();
		
		public virtual void PreSave()
		{
		}
		
		public virtual void PostLoad()
		{
		}
		
		public virtual bool ShouldSave()
		{
			return true;
		}
		
		/// <summary>
		/// Writes the pet count and its GUIDs, then the bundle count and its GUIDs, in the order
		/// LoadVersion2 reads them. For example, one claimed pet and no bundles gives int 1, one
		/// GUID, then int 0.
		/// </summary>
		public virtual void Save( BinaryWriter writer )
		{
			PersistentUtils.WriteInt( writer, m_persistentPromotionalUnlockTracker.m_claimedPetCodes.Count );
			for( int i = 0; i < m_persistentPromotionalUnlockTracker.m_claimedPetCodes.Count; ++i )
			{
				PersistentUtils.WriteGuid( writer, m_persistentPromotionalUnlockTracker.m_claimedPetCodes[ i ] );
			}
			PersistentUtils.WriteInt( writer, m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles.Count );
			for( int i = 0; i < m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles.Count; ++i )
			{
				PersistentUtils.WriteGuid( writer, m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles[ i ] );
			}
		}
		
		/// <summary>
		/// An empty list still writes an empty named array, and commas go only between elements.
		/// </summary>
		public virtual void SaveJson( StringBuilder writer )
		{
			PersistentUtils.WriteJsonArrayBegin( writer, "m_claimedPetCodes" );
			for( int i = 0; i < m_persistentPromotionalUnlockTracker.m_claimedPetCodes.Count; ++i )
			{
				if( i != 0 )
				{
					PersistentUtils.WriteJsonComma( writer );
				}
				PersistentUtils.WriteJsonArrayValue( writer, m_persistentPromotionalUnlockTracker.m_claimedPetCodes[ i ].ToString() );
			}
			PersistentUtils.WriteJsonArrayEnd( writer );
			// This comma separates the two named arrays.
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonArrayBegin( writer, "m_grantedScavengerBundles" );
			for( int i = 0; i < m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles.Count; ++i )
			{
				if( i != 0 )
				{
					PersistentUtils.WriteJsonComma( writer );
				}
				PersistentUtils.WriteJsonArrayValue( writer, m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles[ i ].ToString() );
			}
			PersistentUtils.WriteJsonArrayEnd( writer );
		}
		
		/// <summary>
		/// Registers with SaveLoadManager before reading anything. Any version other than 1 or 2,
		/// such as 0 or 3, throws.
		/// </summary>
		public virtual void Load( BinaryReader reader, int version )
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );
			
			switch( m_loadVersion )
			{
			case 2:
				LoadVersion2( reader );
				break;
			case 1:
				LoadVersion1( reader );
				break;
			default:
				throw new Exception( "Invalid version number " + version + " passed into PromotionalUnlockTracker." );
			}
		}
		
		/// <summary>
		/// Registers as version 1 and leaves both lists as they were, without reading from
		/// jsonReader.
		/// </summary>
		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		/// <summary>
		/// Clearing first makes a load replace the lists from the current session instead of adding
		/// to them.
		/// </summary>
		private void LoadVersion2( BinaryReader reader )
		{
			m_claimedPetCodes.Clear();
			int claimedPetCodesCount = PersistentUtils.ReadInt( reader );
			for( int i = 0; i < claimedPetCodesCount; ++i )
			{
				m_persistentPromotionalUnlockTracker.m_claimedPetCodes.Add( PersistentUtils.ReadGuid( reader ) );
			}
			m_grantedScavengerBundles.Clear();
			int grantedScavengerBundlesCount = PersistentUtils.ReadInt( reader );
			for( int i = 0; i < grantedScavengerBundlesCount; ++i )
			{
				m_persistentPromotionalUnlockTracker.m_grantedScavengerBundles.Add( PersistentUtils.ReadGuid( reader ) );
			}
		}

		/// <summary>
		/// The bundle list keeps whatever it already held, so the next HandleScavengerUnlockCheck
		/// grants any collection whose ID is missing from it.
		/// </summary>
		private void LoadVersion1( BinaryReader reader )
		{
			m_claimedPetCodes.Clear();
			int claimedPetCodesCount = PersistentUtils.ReadInt( reader );
			for( int i = 0; i < claimedPetCodesCount; ++i )
			{
				m_persistentPromotionalUnlockTracker.m_claimedPetCodes.Add( PersistentUtils.ReadGuid( reader ) );
			}
		}

		/// <summary>
		/// Subscribing here and unsubscribing in OnyxDestroy keeps the static event from calling a
		/// destroyed tracker.
		/// </summary>
		protected override void OnyxStart()
		{
			base.OnyxStart();
			GameState.OnLevelLoaded += OnLevelLoaded;
		}
		
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			GameState.OnLevelLoaded -= OnLevelLoaded;
		}

		/// <summary>
		/// Does nothing without a player character and inventory. The loop stops at the first
		/// matching code even when that entry has an empty reference or was already granted. It
		/// records the item ID rather than the code, so two codes that share one item grant it only
		/// once.
		/// </summary>
		public void ActivateCosmicCode( string pet )
		{
			if( GameState.PlayerCharacter != null &&
				GameState.PlayerCharacter.Inventory != null )
			{
				for( int i = 0; i < CosmicPromos.Count; i++ )
				{
					if( CosmicPromos[ i ].Code.Equals( pet, StringComparison.OrdinalIgnoreCase ) )
					{
						if( !CosmicPromos[ i ].ItemReference.IsNullOrEmpty() )
						{
							if( !SingletonBehavior<PartyManager>.Instance.PartyHasItem( CosmicPromos[ i ].ItemReference.Data ) &&
								!m_claimedPetCodes.Contains( CosmicPromos[ i ].ItemReference.ID ) )
							{
								Console.AddMessage( GuiStringTable.GetText( 4414 ) );
								Scripts.GiveItems( CosmicPromos[ i ].ItemReference.ID, 1 );
								m_claimedPetCodes.Add( CosmicPromos[ i ].ItemReference.ID );
							}
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// The comparison ignores case, so "mainmenu" is skipped too and nothing is granted on that
		/// scene.
		/// </summary>
		private void OnLevelLoaded( string sceneName )
		{
			if( sceneName.Equals( "MainMenu", StringComparison.OrdinalIgnoreCase ) )
			{
				return;
			}
			
			HandleUnlocks();
		}

		public void Activate()
		{
			HandleUnlocks();
		}

		/// <summary>
		/// A collection's ID is recorded before its items are stashed, so each collection is
		/// granted once. Without a player, nothing is recorded and every collection is checked
		/// again on the next call.
		/// </summary>
		private void HandleScavengerUnlockCheck()
		{
			if( GameState.PlayerCharacter != null &&
					GameState.PlayerCharacter.Inventory != null )
			{
				List<PromotionalItemCollectionGameData> bundles = new List<PromotionalItemCollectionGameData>();
				ResourceManager.GetGameDataObjects( bundles );
				for( int i = 0; i < bundles.Count; ++i )
				{
					if( !m_grantedScavengerBundles.Contains( bundles[ i ].ID ) )
					{
						m_grantedScavengerBundles.Add( bundles[ i ].ID );
						PromotionalItemCollectionItem[] items = bundles[ i ].PromotionalItemCollections.PromotionalItemCollection;
						foreach( PromotionalItemCollectionItem item in items )
						{
							GameState.PlayerCharacter.Inventory.StashInventory.AddItemsAndLog( item.ItemReference, item.Quantity );
						}
					}
				}
			}
		}

		/// <summary>
		/// The single path used by both level loads and Activate.
		/// </summary>
		private void HandleUnlocks()
		{
			HandleScavengerUnlockCheck();
		}
	}
}
