/*
 * Loads, caches and hands out the game's assets and design data behind one static facade, and
 * creates and destroys Unity objects. Init opens one list of bundle hashes per AssetBundleHint and
 * loads the JSON game data, AI and global-script bundles in a fixed order: enabled packages, then
 * the override folder, then mods. LoadAsset keeps a weak-reference cache keyed by the lowercased
 * file name without its extension. Async requests, trap prefabs, projectile prefabs and effect
 * prefabs each get their own dictionary. Game-data queries load the data on first use in play mode
 * and go to the editor lookup otherwise. Instantiate and Destroy helpers keep InstanceID,
 * Persistence and root-container parenting consistent.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using Onyx;
using OEIFormats.Tools;
using Game.GameData;
using Game.AI;
using Object = UnityEngine.Object;
using AssetBundleRequest = Onyx.AssetBundleRequest;

namespace Game
{
	//*******************************************************************************
	// Game.ResourceManager
	//*******************************************************************************
	public static class ResourceManager
	{
		/// <summary>
		/// Plain holder that pairs an AssetBundle with an integer reference count field.
		/// </summary>
		public class AssetBundleRefCount
		{
			public AssetBundle Bundle;
			public int RefCount;
		}

		/// <summary>
		/// Pairs a lowercased HD texture folder path with the AssetBundleHint of the bundle that
		/// holds those textures. InitHdTexturePaths builds these, one per package folder and HD
		/// category.
		/// </summary>
		public class HdTexturePath
		{
			public string Path { get; set; }
			public AssetBundleHint Hint { get; set; }

			public HdTexturePath( string path, AssetBundleHint hint )
			{
				Path = path;
				Hint = hint;
			}
		}

		/// <summary>
		/// Root folder handed to s_assetBundleManager.Init during Init. Bundles that are already
		/// open keep the value they were opened with, so changing this later has no effect on them.
		/// </summary>
		public static string BasePath = "assetbundles";

		// Events
		public static OnyxEvent<String>               OnGameDataReloaded                 = new OnyxEvent<String>();

		// Information for resource loading
		static Dictionary<String, WeakReference>      s_loadedAssets                     = new Dictionary<String, WeakReference>( 15000 );
		/// <summary>
		/// Holds the pending async requests, one per asset file name without its extension. The
		/// comparer ignores case, so "Door" and "door" share an entry. That is why
		/// LoadAssetFromAsyncRequest can remove an entry using a lowercased name that differs from
		/// the one LoadAssetAsync added. The weak asset cache uses default comparison instead, and
		/// its keys are lowercased before every lookup.
		/// </summary>
		static Dictionary<String, AssetBundleRequest> s_asyncAssetRequests               = new Dictionary<String, AssetBundleRequest>( 100, StringComparer.OrdinalIgnoreCase );
		/// <summary>
		/// Shared scratch list for the ClearAssetReference methods. Keys are collected here and
		/// removed in a second pass, because removing from a Dictionary while enumerating it
		/// throws. The list is cleared after each use so it can be reused without new allocations.
		/// </summary>
		static List<string>						      s_clearAssetList	                 = new List<string>(  );
		/// <summary>
		/// Maps each AssetBundleHint to the hash IDs of every bundle opened for it, in opening
		/// order. LoadAssetBundles fills it during Init. LoadAsset, LoadAssetAsync and
		/// GetAllAssetNames read it to limit a lookup to that category's bundles.
		/// </summary>
		static Dictionary<AssetBundleHint, List<int>> s_bundleHashLookup                 = DictionaryHelper.CreateWithEnumKey<AssetBundleHint, List<int>>(  );
		/// <summary>
		/// Set only at the very end of Init. If Init throws partway through, the flag stays false
		/// and the next Init call runs the whole sequence again.
		/// </summary>
		static bool                                   s_isInitialized                    = false;
		/// <summary>
		/// Guards LoadGameDataBundles so the data is loaded once. ReloadDataBundles sets it back to
		/// false to force a fresh load.
		/// </summary>
		static bool                                   s_isGameDataInitialized            = false;
		/// <summary>
		/// Each manager below is created once by its field initializer. Reloads clear and refill
		/// these same instances, so references taken from the accessor properties stay valid.
		/// </summary>
		static AssetBundleManager                     s_assetBundleManager               = new AssetBundleManager(  );
		static GameDataManager                        s_gameDataManager                  = new GameDataManager(  );
		static AIManager                              s_aiManager                        = new AIManager(  );
		static ConversationDataManager                s_conversationDataManager          = new ConversationDataManager();
		static QuestDataManager                       s_questDataManager                 = new QuestDataManager();
		static ChatterDataManager                     s_chatterDataManager               = new ChatterDataManager();
		static GlobalScriptDataManager                s_globalScriptDataManager          = new GlobalScriptDataManager();
		/// <summary>
		/// The three prefab caches hold strong references keyed by the exact filename string the
		/// caller passed, including its case. Nothing in this class removes entries, and
		/// ClearAssetReferences does not touch them, so a cached prefab stays referenced here.
		/// </summary>
		static Dictionary<String, GameObject>         m_trapPrefabCache                  = new Dictionary<string, GameObject>();
		static Dictionary<String, GameObject>         m_projectilePrefabCache            = new Dictionary<String, GameObject>();
		static Dictionary<String, GameObject>			m_effectsPrefabCache			 = new Dictionary<String, GameObject>();
		/// <summary>
		/// Empty string means "not read yet". PersistentDataPath fills it on first access.
		/// </summary>
		static string								  sPersistentDataPath				 = string.Empty;
		public static string PersistentDataPath
		{
			get
			{
				// Reads Application.persistentDataPath only once and returns the cached string
				// after that.
				if (string.IsNullOrEmpty(sPersistentDataPath))
				{
					sPersistentDataPath = Application.persistentDataPath;
				}
				return sPersistentDataPath;
			}
		}
		/// <summary>
		/// Stays null until InitHdTexturePaths runs, either from Init or on the first read of
		/// AllHdTexturePaths.
		/// </summary>
		static List<HdTexturePath>					  s_allHdTextureFolders				 = null;
		public static List<HdTexturePath> AllHdTexturePaths
		{
			get
			{
				// Lazy build: reading the list before Init still works, and Init later rebuilds it
				// in place.
				if( s_allHdTextureFolders == null )
				{
					InitHdTexturePaths();
				}
				return s_allHdTextureFolders;
			}
		}

		// This is not in an object, so cache the list we use for calling CacheComponents.
		static List<OnyxBehavior>                     s_onyxBehaviorList                 = new List<OnyxBehavior>(50);

		//===============================================================================
		// GetInitializedGameDataManager
		//===============================================================================
		static GameDataManager GetInitializedGameDataManager()
		{
			// LoadGameDataBundles returns at once after its first successful entry. Calling it
			// here is cheap after the first time, and it guarantees that any query sees loaded
			// data.
			LoadGameDataBundles(  );
			return s_gameDataManager;
		}

		/// <summary>
		/// The manager accessors return the shared instances directly. Game-data access instead
		/// goes through GetInitializedGameDataManager so that it triggers lazy loading.
		/// </summary>
		public static AIManager AIManager
		{
			get
			{
				return s_aiManager; 
			}
		}
		
		public static QuestDataManager QuestDataManager
		{
			get
			{
				return s_questDataManager; 
			}
		}

		public static ConversationDataManager ConversationDataManager 
		{
			get 
			{ 
				return s_conversationDataManager; 
			}
		}

		public static GlobalScriptDataManager GlobalScriptDataManager
		{
			get
			{
				return s_globalScriptDataManager;
			}
		}

		public static ChatterDataManager ChatterDataManager
		{
			get
			{
				return s_chatterDataManager;
			}
		}

		//===============================================================================
		// Game.ResourceManager ( cctor )
		//===============================================================================
		static ResourceManager(  )
		{
			// Initializes only in play mode. Exceptions are logged rather than rethrown, because
			// an exception escaping a static constructor would make every later access to
			// ResourceManager throw TypeInitializationException.
			if ( !s_isInitialized && GameState.ApplicationIsPlaying )
			{
				try
				{
					Init(  );
				}
				catch ( System.Exception ex )
				{
					UnityEngine.Debug.LogException( ex );
				}
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.ClearAssetReferences
		//===============================================================================
		public static void ClearAssetReferences( Type type )
		{
			// Removes cache entries whose live target has exactly this runtime type (GetType()
			// ==), so subclasses of the type are kept. Entries holding a null WeakReference are
			// removed too. Entries whose target has been collected or destroyed are left for
			// RemoveNullEntriesFromAssetCache.
			foreach ( KeyValuePair<String, WeakReference> item in s_loadedAssets )
			{
				if ( item.Value != null )
				{
					Object obj = item.Value.Target as Object;
				
					if ( ( obj != null ) && ( obj.GetType(  ) == type ) )
					{
						s_clearAssetList.Add( item.Key );
					}
				}
				else
				{
					s_clearAssetList.Add( item.Key );
				}
			}

			// Second pass over the collected keys; the enumeration above must finish before the
			// dictionary is changed.
			foreach ( String assetName in s_clearAssetList )
			{
				s_loadedAssets.Remove( assetName );
			}

			s_clearAssetList.Clear(  );
		}
		
		//===============================================================================
		// Game.ResourceManager.ClearAssetReference
		//===============================================================================
		public static void ClearAssetReference( string loadedAsset )
		{
			// Compares keys with ==, so the caller must pass the cache's key form: the lowercased
			// file name without its extension. For example, "barrel_01" matches, while "Barrel_01"
			// or "barrel_01.prefab" does not.
			foreach ( KeyValuePair<String, WeakReference> item in s_loadedAssets )
			{
				if ( item.Key == loadedAsset )
				{
					s_loadedAssets.Remove( loadedAsset );
					// Leaving the loop right after Remove matters: continuing to enumerate a
					// dictionary that was just modified would throw.
					break;
				}
			}
		}

		//===============================================================================
		// Game.ResourceManager.ClearAssetReference
		//===============================================================================
		public static void ClearAssetReference( Object loadedAsset )
		{
			// Unity's == on Objects matches only this exact asset instance. Entries holding a null
			// WeakReference are swept out in the same pass.
			foreach ( KeyValuePair<String, WeakReference> item in s_loadedAssets )
			{
				if ( item.Value != null )
				{
					Object obj = item.Value.Target as Object;
				
					if ( ( obj != null ) && ( obj == loadedAsset ) )
					{
						s_clearAssetList.Add( item.Key );
					}
				}
				else
				{
					s_clearAssetList.Add( item.Key );
				}
			}

			foreach ( String assetName in s_clearAssetList )
			{
				s_loadedAssets.Remove( assetName );
			}

			s_clearAssetList.Clear(  );
		}
		
		//===============================================================================
		// Game.ResourceManager.ClearAssetReferences
		//===============================================================================
		public static void ClearAssetReferences( bool unloadUnusedAssets )
		{
			// Empties the whole weak cache and then calls Caching.CleanCache. When asked, it also
			// unloads assets nothing references. A forced GC then runs so the dropped weak targets
			// can be collected. Pending async requests and the three prefab caches are left
			// untouched.
			s_loadedAssets.Clear(  );
			Caching.CleanCache();

			if (unloadUnusedAssets)
			{
				Resources.UnloadUnusedAssets();
			}
			System.GC.Collect();
		}
		
		//===============================================================================
		// Game.ResourceManager.Init
		//===============================================================================
		public static void Init(  )
		{
			// Order matters. ModManager is initialized first because LoadBundles asks it for mod
			// paths. Data bundles are loaded before the AI state types and event handlers are
			// registered. The bundle manager is initialized before any bundle is opened.
			if ( s_isInitialized )
			{
				return;
			}
			
			// Runs before any bundle loading, since the package checks and prefixes below come
			// from ProductConfiguration.
			ProductConfiguration.EnsurePackagesInitialized(  );

			try
			{
				// A mod or exporter failure is logged and startup goes on, so the game can still
				// run without them.
				ModManager.Init(  );
			}
			catch( Exception e )
			{
				Debug.LogException( e );
			}

			try
			{
				CharacterExporter.Init();
			}
			catch (Exception e)
			{
				Debug.LogException( e );
			}

			// Loads game data, AI decision trees, AI behaviors and global scripts from disk before
			// the asset bundles are opened.
			ReloadDataBundles(  );
			RegisterAIStateTypes(  );

			// Subscribes the party decision-tree manager to decision-tree changes from the shared
			// AIManager.
			AIManager.OnDecisionTreeModified += PartyDecisionTreeManager.Instance.OnDecisionTreeModified;
			
			// When mods reload, OnReloadMods runs so that data bundles, chatter, quests and
			// conversations pick up the new mod set.
			ModManager.OnReloadMods.Subscribe( OnReloadMods );

			// Rebuilds the HD texture folder list even if AllHdTexturePaths had already built it
			// lazily.
			InitHdTexturePaths();

			// The bundle manager must know BasePath before LoadAssetBundles opens bundles through
			// it.
			s_assetBundleManager.Init( BasePath );
			// Each call replaces that hint's hash list. Unknown still gets a list, possibly empty,
			// so lookups with that hint find an entry in s_bundleHashLookup.
			LoadAssetBundles( AssetBundleHint.Unknown,					"invalid"							 );
			LoadAssetBundles( AssetBundleHint.Animation,				"animation.unity3d"					 );
			LoadAssetBundles( AssetBundleHint.Audio,					"audio.unity3d"						 );
			LoadAssetBundles( AssetBundleHint.Cameras,					"cameras.unity3d"					 );
			LoadAssetBundles( AssetBundleHint.CharacterHD,				"character_hd.unity3d"				 );
			LoadAssetBundles( AssetBundleHint.Characters,				"characters.unity3d"				 );
			LoadAssetBundles( AssetBundleHint.GlobalPrefabs,			"globalprefabs.unity3d"				 );
			LoadAssetBundles( AssetBundleHint.GUI,						"gui.unity3d"						 );
			LoadAssetBundles( AssetBundleHint.Items,					"items.unity3d"						 );
			LoadAssetBundles( AssetBundleHint.Lists,					"lists.unity3d"						 );
			LoadAssetBundles( AssetBundleHint.Materials,				"materials.unity3d"					 );
			LoadAssetBundles( AssetBundleHint.Movies,					"movies.unity3d"					 );
			LoadAssetBundles( AssetBundleHint.ProgressionTables,		"progression_tables.unity3d"		 );
			LoadAssetBundles( AssetBundleHint.Projectiles,				"projectiles.unity3d"				 );
			LoadAssetBundles( AssetBundleHint.Shaders,					"shaders.unity3d"					 );
			LoadAssetBundles( AssetBundleHint.Ships,					"ships.unity3d"						 );
			LoadAssetBundles( AssetBundleHint.VFX,						"vfx.unity3d"						 );
			LoadAssetBundles( AssetBundleHint.WeaponHD,					"weapon_hd.unity3d"					 );
			LoadAssetBundles( AssetBundleHint.CharacterHeadAndSkinHD,	"character_headandskin_hd.unity3d"	 );
			
			// Marks success only after every step above has returned.
			s_isInitialized = true;
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadAssetBundles
		//===============================================================================
		static void LoadAssetBundles( AssetBundleHint hintType, string name )
		{
			// Builds a fresh hash list for this hint, replacing any earlier one. Package bundles
			// come first: package index i is enabled when ProductPackage bit (1 << i) is set. For
			// i = 2 the mask is 4, and the file opened is PackageDataPrefixes[2] + name. Override
			// bundles follow, matched as "*_" + name, so for "items.unity3d" a file named
			// "extra_items.unity3d" is picked up.
			List<int> hashesList = new List<int>(  );
			s_bundleHashLookup[ hintType ] = hashesList;

			for( int i = 0; i < ProductConfiguration.PackageDataPrefixes.Length; ++i )
			{
				if( !ProductConfiguration.HasPackage( (ProductPackage)( 1 << i ) ) )
					continue;

				int hashID = s_assetBundleManager.OpenAssetBundle( ProductConfiguration.PackageDataPrefixes[ i ] + name );

				// A hash of 0 means the bundle did not open, so it is not recorded. A missing
				// package bundle simply shrinks the list.
				if ( hashID != 0 )
				{
					hashesList.Add( hashID );
				}
			}

			// The override folder is looked up on every call. It is optional, and nothing is added
			// when it does not exist.
			string overrideDirectory = GetOverrideDirectory(  );

			if ( Directory.Exists( overrideDirectory ) )
			{
				String [ ] foundFiles = Directory.GetFiles( overrideDirectory, "*_" + name );

				foreach ( String fullpath in foundFiles )
				{
					// Use the full filename here instead of a relative path
					// as we do in the normal case, or the load will fail.
					int hashID = s_assetBundleManager.OpenAssetBundle( Path.GetFileName( fullpath ), fullpath );

					if ( hashID != 0 )
					{
						hashesList.Add( hashID );
					}
				}
			}
		}

		//===============================================================================
		// Game.ResourceManager.LoadShader
		//===============================================================================
		public static Shader LoadShader( String name )
		{
			// Goes through the weak-cache LoadAsset, so repeated loads of one shader name return
			// the same object. Shaders are never instantiated.
			return LoadAsset( name, AssetBundleHint.Shaders, instantiate: false ) as Shader;
		}

		//===============================================================================
		// Game.ResourceManager.LoadUnityShader
		//===============================================================================
		public static Shader LoadUnityShader( String name )
		{
			// Bypasses bundles and the cache and uses Unity's own lookup by shader name.
			return Shader.Find( name );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderTexture
		//===============================================================================
		public static void SetGlobalShaderTexture( int nameID, Texture texture )
		{
			// The int overloads take a property ID, such as one from Shader.PropertyToID, which
			// avoids hashing a string on every call. The String overloads pass the name through.
			// All of these set values for every material globally.
			Shader.SetGlobalTexture( nameID, texture );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderTexture
		//===============================================================================
		public static void SetGlobalShaderTexture( String name, Texture texture )
		{
			Shader.SetGlobalTexture( name, texture );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderFloat
		//===============================================================================
		public static void SetGlobalShaderFloat( int nameID, float value )
		{
			Shader.SetGlobalFloat( nameID, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderFloat
		//===============================================================================
		public static void SetGlobalShaderFloat( String name, float value )
		{
			Shader.SetGlobalFloat( name, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderInt
		//===============================================================================
		public static void SetGlobalShaderInt( int nameID, int value )
		{
			Shader.SetGlobalInt( nameID, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderInt
		//===============================================================================
		public static void SetGlobalShaderInt( String name, int value )
		{
			Shader.SetGlobalInt( name, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVector
		//===============================================================================
		public static void SetGlobalShaderVector( int nameID, Vector2 value )
		{
			// Unity turns a Vector2 or Vector3 into a Vector4 with the missing components set to
			// 0, so (1, 2) is set as (1, 2, 0, 0).
			Shader.SetGlobalVector( nameID, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVector
		//===============================================================================
		public static void SetGlobalShaderVector( String name, Vector2 value )
		{
			Shader.SetGlobalVector( name, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVector
		//===============================================================================
		public static void SetGlobalShaderVector( int nameID, Vector3 value )
		{
			Shader.SetGlobalVector( nameID, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVector
		//===============================================================================
		public static void SetGlobalShaderVector( String name, Vector3 value )
		{
			Shader.SetGlobalVector( name, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVector
		//===============================================================================
		public static void SetGlobalShaderVector( int nameID, Vector4 value )
		{
			Shader.SetGlobalVector( nameID, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVector
		//===============================================================================
		public static void SetGlobalShaderVector( String name, Vector4 value )
		{
			Shader.SetGlobalVector( name, value );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderMatrix
		//===============================================================================
		public static void SetGlobalShaderMatrix( int nameID, Matrix4x4 mat )
		{
			Shader.SetGlobalMatrix( nameID, mat );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderMatrix
		//===============================================================================
		public static void SetGlobalShaderMatrix( String name, Matrix4x4 mat )
		{
			Shader.SetGlobalMatrix( name, mat );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderColor
		//===============================================================================
		public static void SetGlobalShaderColor( int nameID, Color color )
		{
			Shader.SetGlobalColor( nameID, color );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderColor
		//===============================================================================
		public static void SetGlobalShaderColor( String name, Color color )
		{
			Shader.SetGlobalColor( name, color );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVectorArray
		//===============================================================================
		public static void SetGlobalShaderVectorArray( int nameID, Vector4[ ] array )
		{
			Shader.SetGlobalVectorArray( nameID, array );
		}

		//===============================================================================
		// Game.ResourceManager.SetGlobalShaderVectorArray
		//===============================================================================
		public static void SetGlobalShaderVectorArray( String name, Vector4[ ] array )
		{
			Shader.SetGlobalVectorArray( name, array );
		}

		//===============================================================================
		// Game.ResourceManager.GetOverrideDirectory
		//===============================================================================
		public static string GetOverrideDirectory( )
		{
			// In the editor, Application.dataPath is the project's Assets folder, so its parent is
			// used. For example, "/proj/Assets" becomes "/proj/override". In a build, the override
			// folder sits inside the data folder itself.
			string path = Application.dataPath;

			//Hack
			if ( Application.isEditor )
				path = Directory.GetParent( path ).FullName;

			return FileUtility.CombinePath( path, "override" );
		}

		//===============================================================================
		// Game.ResourceManager.LoadBundles
		//===============================================================================
		public static void LoadBundles(
			string dataFolder,
			string bundlePattern,
			string overrideFolder,
			System.Action<string> loadMethod,
			System.Action<string> partialLoadMethod = null )
		{
			// Loads one kind of design bundle in three stages: each enabled package folder in
			// index order, then the game's override folder, then every gameplay-affecting mod
			// path. Each stage runs after the previous one, so a loader that overwrites data by ID
			// lets overrides and then mods win. Mods get partialLoadMethod, which falls back to
			// loadMethod when not supplied.
			if( partialLoadMethod == null )
				partialLoadMethod = loadMethod;

			// A dataFolder with an extension is treated as one file to load. Otherwise it is a
			// folder searched recursively for bundlePattern. For example, "design/gamedata" with
			// "*.gamedatabundle" loads every such file below that folder.
			bool folderIsFilename = Path.HasExtension( dataFolder );
			string loadingText = "Loading " + bundlePattern + " bundles...";

			// Package folders and the IsPackageEnabled check share the same index, so index i
			// refers to the same package in both.
			for( int i = 0; i < ProductConfiguration.PackageDataFolders.Length; ++i )
			{
				// Check if the pacakge is even currently enabled before trying to load it.
				if( !IsPackageEnabled( (ProductConfiguration.PackageIndex)i ) )
					continue;

				// Each package keeps its own absolute data root, and dataFolder is relative to it.
				string fullPath = FileUtility.CombinePath(
					ProductConfiguration.GetAbsolutePackageDataFolder( i ),
					dataFolder );

				if( folderIsFilename )
				{
					if( File.Exists( fullPath ) )
					{
						loadMethod( fullPath );
					}
				}
				else
				{
					if( Directory.Exists( fullPath ) )
					{
						string[] files = Directory.GetFiles( fullPath, bundlePattern, SearchOption.AllDirectories );
						for( int j = 0, count = files.Length; j < count; ++j )
						{
							loadMethod( files[ j ] );
							// Progress is j / count, so four files report 0, 0.25, 0.5 and 0.75
							// after each load.
							EditorSceneUtility.DisplayProgressBar( "Loading", loadingText, j / (float)count );
						}
					}
				}
			}

			// Always load override bundles last
			string absoluteOverridePath = FileUtility.CombinePath(
				GetOverrideDirectory( ),
				overrideFolder );

			// The override folder and mod folders use overrideFolder, such as "GameData", not
			// dataFolder, as their relative location.
			if( folderIsFilename )
			{
				if( File.Exists( absoluteOverridePath ) )
				{
					loadMethod( absoluteOverridePath );
					EditorSceneUtility.DisplayProgressBar( "Loading", "Loading override bundles...", 1f );
				}
			}
			else
			{
				if( Directory.Exists( absoluteOverridePath ) )
				{
					string[] files = Directory.GetFiles( absoluteOverridePath, bundlePattern, SearchOption.AllDirectories );
					for( int i = 0, count = files.Length; i < count; ++i )
					{
						loadMethod( files[ i ] );
						EditorSceneUtility.DisplayProgressBar( "Loading", "Loading override bundles...", i / (float)count );
					}
				}
			}

			// For mods we use the partial version of the load
			IList<string> modPaths = ModManager.GetAbsoluteModPaths( ModLoadType.AffectsGameplay );
			// For a folder pattern, the whole mod path is searched recursively, not just
			// overrideFolder inside it. A mod's bundles can therefore sit anywhere in the mod.
			for( int m = 0, modCount = modPaths.Count; m < modCount; ++m )
			{
				string modPath = modPaths[ m ];
				if( folderIsFilename )
				{
					string absoluteModPath = FileUtility.CombinePath( modPath, overrideFolder );
					if( File.Exists( absoluteModPath ) )
					{
						partialLoadMethod( absoluteModPath );
						EditorSceneUtility.DisplayProgressBar( "Loading", "Loading mod bundles...", 1f );
					}
				}
				else
				{
					string[] files = Directory.GetFiles( modPath, bundlePattern, SearchOption.AllDirectories );
					for( int i = 0, count = files.Length; i < count; ++i )
					{
						partialLoadMethod( files[ i ] );
						EditorSceneUtility.DisplayProgressBar( "Loading", "Loading mod bundles...", i / (float)count );
					}
				}
			}

			// Clears the editor progress bar after all three stages finish.
			EditorSceneUtility.ClearProgressBar(  );
		}

		//===============================================================================
		// Game.ResourceManager.OnReloadMods
		//===============================================================================
		static IEnumerator OnReloadMods( )
		{
			// Each yield return null splits the reload across steps. The runner resumes it later
			// rather than doing all four reloads at once. Data bundles reload first, then chatter,
			// quests and conversation manifests.
			ReloadDataBundles( );
			yield return null;

			ChatterDataManager.ReloadChatterBundles( );
			yield return null;

			QuestDataManager.ReloadQuestData( );
			yield return null;

			ConversationDataManager.ReloadManifests( );
		}

		//===============================================================================
		// Game.ResourceManager.ReloadDataBundles
		//===============================================================================
		public static void ReloadDataBundles()
		{
			// Resetting the flag makes LoadGameDataBundles actually reload. Alive flags are
			// cleared before the load and dead objects are removed after it, so anything not
			// flagged during this load is swept out. The sweep relies on the load running between
			// those two calls. The AI and global-script stores are simply cleared and refilled.
			s_isGameDataInitialized = false;
			s_gameDataManager.ClearAliveFlags();
			LoadGameDataBundles();
			s_gameDataManager.ClearDeadGameDataObjects();

			s_aiManager.ClearAIDecisionTreeData();
			LoadAIDecisionTreeBundles();

			s_aiManager.ClearAIBehaviorData();
			LoadAIBehaviorBundles();

			s_globalScriptDataManager.ClearAll();
			LoadGlobalScriptBundle();
		}

		//===============================================================================
		// Game.ResourceManager.LoadGameDataBundles
		//===============================================================================
		public static void LoadGameDataBundles()
		{
			// In edit mode this only logs an error and still goes on to load.
			if (GameState.ApplicationIsPlaying == false)
			{
				Debug.LogError("Something tried to load Game Data via ResourceManager in Edit Mode. Use EditorGameDataLookup instead.");
			}
			if (s_isGameDataInitialized)
			{
				return;
			}
			// The flag is set before loading, so a loader that queries game data and reaches
			// GetInitializedGameDataManager again returns here at once instead of recursing. If
			// loading throws, the flag stays true and later calls do not retry.
			s_isGameDataInitialized = true;

			LoadBundles(
				"design/gamedata",
				"*.gamedatabundle",
				"GameData",
				LoadGameDataBundle,
				LoadPartialGameDataBundle );

			// Runs once after every bundle is in, so references between objects from different
			// bundles, packages or mods can resolve.
			s_gameDataManager.UpdateAllReferences( );
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadGameDataBundle
		//===============================================================================
		static void LoadGameDataBundle( string filename )
		{
			// Loads a full bundle from package or override folders and merges its objects into the
			// manager.
			GameDataBundle gameDataBundle = GameDataBundle.LoadJson( filename );
			s_gameDataManager.OverrideGameDataObjects( gameDataBundle.DataObjects );
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadPartialGameDataBundle
		//===============================================================================
		static void LoadPartialGameDataBundle( string filename )
		{
			// Used for mods. LoadJson also receives the current manager, so the partial file is
			// read against data that is already loaded.
			GameDataBundle gameDataBundle = GameDataBundle.LoadJson( filename, s_gameDataManager );
			s_gameDataManager.OverrideGameDataObjects( gameDataBundle.DataObjects );
		}

		//===============================================================================
		// Game.ResourceManager.LoadAIBehaviorBundles
		//===============================================================================
		static void LoadAIBehaviorBundles()
		{
			// AI behavior bundles use "AI" as the override and mod sub-folder, the same as
			// decision trees.
			LoadBundles(
				"design/ai/aibehaviors",
				"*.aibehaviorbundle",
				"AI",
				LoadAIBehaviorBundle );

			// Cache References inside AI components.
			AIActionComponent.Empty.UpdateReferences( s_gameDataManager );
			// The shared Empty action and targeting components get their references resolved
			// against game data as well.
			AITargetingComponent.Empty.UpdateReferences( s_gameDataManager );
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadAIBehaviorBundle
		//===============================================================================
		static void LoadAIBehaviorBundle( string filename )
		{
			AIBehaviorBundle aiBehaviorBundle = AIBehaviorBundle.LoadJson( filename );
			// The data is prepared before it is handed to the AI manager, so the manager receives
			// behaviors with their copied fields and script node already set.
			InitAIBehaviorData( aiBehaviorBundle );
			s_aiManager.AddAIBehaviorData( aiBehaviorBundle.DataObjects );
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadAIDecisionTreeBundles
		//===============================================================================
		static void LoadAIDecisionTreeBundles()
		{
			// Decision trees have no partial loader, so mods use the full
			// LoadAIDecisionTreeBundle.
			LoadBundles(
				"design/ai/aidecisiontrees",
				"*.aidecisiontreebundle",
				"AI",
				LoadAIDecisionTreeBundle );
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadAIDecisionTreeBundle
		//===============================================================================
		static void LoadAIDecisionTreeBundle( string filename )
		{
			AIDecisionTreeBundle aiDecisionTreeBundle = AIDecisionTreeBundle.LoadJson( filename );
			// Each tree's action and targeting nodes resolve their game-data references before the
			// tree is registered.
			InitAIDecisionTreeData( aiDecisionTreeBundle );
			s_aiManager.AddAIDecisionTreeData( aiDecisionTreeBundle.DataObjects );
		}

		//===============================================================================
		// Game.ResourceManager.LoadGlobalScriptBundle
		//===============================================================================
		public static void LoadGlobalScriptBundle()
		{
			// Adds to whatever global scripts are already stored. ReloadDataBundles calls ClearAll
			// first to get a clean reload.
			LoadBundles(
				"design/globalscripts",
				"*.globalscriptbundle",
				"GlobalScripts",
				LoadGlobalScriptBundle );
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadGlobalScriptBundle
		//===============================================================================
		static void LoadGlobalScriptBundle( string filename )
		{
			GlobalScriptBundle bundle = GlobalScriptBundle.LoadJson( filename );
			// One bundle carries three kinds of global data: scripts, expressions and preferences.
			// Each goes to its own store in the manager.
			s_globalScriptDataManager.AddGlobalScriptData( bundle.GlobalScripts );
			s_globalScriptDataManager.AddGlobalExpressionData( bundle.GlobalExpressions );
			s_globalScriptDataManager.AddGlobalPreferenceData( bundle.GlobalPreferences );
		}

		//===============================================================================
		// Game.ResourceManager.InitHdTexturePaths
		//===============================================================================
		static void InitHdTexturePaths()
		{
			// List of folders where HD textures are stored
			string[] hdTextureFolders = {
				"/hd_textures/character/",
				"/hd_textures/character/headsandskins/",
				"/hd_textures/weapon/"
			};
			// This array runs in parallel with hdTextureFolders: entry i of one goes with entry i
			// of the other, so both must keep the same length and order. For a package folder
			// "Art", the entries are "art/hd_textures/character/" with CharacterHD, and so on. The
			// list ends up with three entries per non-empty package folder.
			AssetBundleHint[] hdTextureHints = {
				AssetBundleHint.CharacterHD,
				AssetBundleHint.CharacterHeadAndSkinHD,
				AssetBundleHint.WeaponHD
			};

			s_allHdTextureFolders = new List<HdTexturePath>();
			foreach( string packagePath in ProductConfiguration.PackageDataArtAssetFolders )
			{
				if( !string.IsNullOrEmpty( packagePath ) )
				{
					for (int i = 0; i < hdTextureFolders.Length; ++i)
					{
						// The package part is lowercased, and the fixed suffixes are already
						// lowercase.
						string path = packagePath.ToLower() + hdTextureFolders[ i ];
						AssetBundleHint hint = hdTextureHints[ i ];
						s_allHdTextureFolders.Add(new HdTexturePath(path, hint));
					}
				}
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.IsPackageEnabled
		//===============================================================================
		public static bool IsPackageEnabled( ProductConfiguration.PackageIndex packageIndex )
		{
			// Converts a package index into its ProductPackage bit. Index 3 becomes mask 8.
			return ProductConfiguration.HasPackage( (ProductPackage)( 1 << (int)packageIndex ) );
		}
		
		//===============================================================================
		// Game.ResourceManager.RegisterAIStateTypes
		//===============================================================================
		static void RegisterAIStateTypes()
		{
			// Tells the AI manager which state class to create for each behavior component type. A
			// component type not listed here has no state to create.
			s_aiManager.RegisterAIStateType( typeof( AIIdleComponent ),				typeof( IdleState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPlayAnimationComponent ),	typeof( PlayAnimationState ) );
			s_aiManager.RegisterAIStateType( typeof( AIMoveComponent ),				typeof( MoveState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPopBehaviorComponent ),		typeof( PopBehaviorState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPushBehaviorComponent ),		typeof( PushBehaviorState ) );
			s_aiManager.RegisterAIStateType( typeof( AIQueuedActionComponent ),		typeof( QueuedActionState ) );
			s_aiManager.RegisterAIStateType( typeof( AIScriptComponent ),			typeof( ScriptState ) );
			s_aiManager.RegisterAIStateType( typeof( AIUseWaypointComponent ),		typeof( UseWaypointState ) );
			s_aiManager.RegisterAIStateType( typeof( AIWaitComponent ),				typeof( WaitState ) );
			s_aiManager.RegisterAIStateType( typeof( AIAttackIntroComponent ),		typeof( AttackIntroState ) );
			s_aiManager.RegisterAIStateType( typeof( AIAttackFollowThroughComponent ), typeof( AttackFollowThroughState ) );
			s_aiManager.RegisterAIStateType( typeof( AICastIntroComponent ),		typeof( CastIntroState ) );
			s_aiManager.RegisterAIStateType( typeof( AIReloadWeaponComponent ),		typeof( ReloadWeaponState ) );
			s_aiManager.RegisterAIStateType( typeof( AIHitReactComponent ),			typeof( HitReactState ) );
			s_aiManager.RegisterAIStateType( typeof( AIDeadComponent ),				typeof( DeadState ) );
			s_aiManager.RegisterAIStateType( typeof( AIUnconsciousComponent ),		typeof( UnconsciousState ) );
			s_aiManager.RegisterAIStateType( typeof( AIStandUpComponent ),			typeof( StandUpState ) );
			s_aiManager.RegisterAIStateType( typeof( AIFollowScheduleComponent ),	typeof( FollowScheduleState ) );
			s_aiManager.RegisterAIStateType( typeof( AISelectActionComponent ),		typeof( SelectActionState ) );
			s_aiManager.RegisterAIStateType( typeof( AIInactiveComponent ),			typeof( InactiveState ) );
			s_aiManager.RegisterAIStateType( typeof( AIFollowComponent ),			typeof( FollowState ) );

			s_aiManager.RegisterAIStateType( typeof( AIPetIdleComponent ),			typeof( PetIdleState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPetFidgetComponent ),		typeof( PetFidgetState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPetFollowComponent ),		typeof( PetFollowState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPetInvestigateComponent ),	typeof( PetInvestigateState ) );
			s_aiManager.RegisterAIStateType( typeof( AIInUseComponent ),			typeof( InUseState ) );
			s_aiManager.RegisterAIStateType( typeof( AIConsumePotionComponent ),	typeof( ConsumePotionState ) );
			s_aiManager.RegisterAIStateType( typeof( AIParalyzedComponent ),		typeof( ParalyzedState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPlayReactionComponent ),		typeof( PlayReactionState ) );
			s_aiManager.RegisterAIStateType( typeof( AIWaitDurationComponent ),		typeof( WaitDurationState ) );
			s_aiManager.RegisterAIStateType( typeof( AICombatWaitComponent ),		typeof( CombatWaitState ) );
			s_aiManager.RegisterAIStateType( typeof( AIKnockedDownComponent ),		typeof( KnockedDownState ) );
			s_aiManager.RegisterAIStateType( typeof( AIStunnedComponent ),			typeof( StunnedState ) );

			s_aiManager.RegisterAIStateType( typeof( AIPushedBackComponent ),		typeof( PushedBackState ) );

			s_aiManager.RegisterAIStateType( typeof( AIWaitForClearPathComponent ), typeof( WaitForClearPathState ) );

			s_aiManager.RegisterAIStateType( typeof( AIFleeComponent ),				typeof( FleeState ) );
			s_aiManager.RegisterAIStateType( typeof( AIFleeToGuardComponent ),		typeof( FleeToGuardState ) );
			s_aiManager.RegisterAIStateType( typeof( AICowerComponent ),			typeof( CowerState ) );
			s_aiManager.RegisterAIStateType( typeof( AIEmergeComponent ),			typeof( EmergeState ) );
			s_aiManager.RegisterAIStateType( typeof( AIEmergeLurkComponent ),		typeof( EmergeLurkState ) );
			s_aiManager.RegisterAIStateType( typeof( AIMoveToWaypointComponent ),	typeof( MoveToWaypointState ) );
			s_aiManager.RegisterAIStateType( typeof( AIGrabbedComponent ),			typeof( GrabbedState ) );
			s_aiManager.RegisterAIStateType( typeof( AIGrappleIntroComponent ),		typeof( GrappleIntroState ) );
			s_aiManager.RegisterAIStateType( typeof( AIGrappleComponent ),			typeof( GrappleState ) );
			s_aiManager.RegisterAIStateType( typeof( AIGrappleReleaseComponent ),	typeof( GrappleReleaseState ) );
			s_aiManager.RegisterAIStateType( typeof( AIGrappleMissComponent ),		typeof( GrappleMissState ) );
			s_aiManager.RegisterAIStateType( typeof( AIFallingComponent ),			typeof( FallingState ) );
			s_aiManager.RegisterAIStateType( typeof( AIGroundImpactComponent ),		typeof( GroundImpactState ) );
			s_aiManager.RegisterAIStateType( typeof( AIDialogueComponent ),			typeof( DialogueState ) );

			s_aiManager.RegisterAIStateType( typeof( AICombatMoveComponent ),		typeof( CombatMoveState ) );

			s_aiManager.RegisterAIStateType( typeof( AISwitchWeaponSetComponent ),	typeof( SwitchWeaponSetState ) );
			s_aiManager.RegisterAIStateType( typeof( AIJumpComponent ),				typeof( JumpState ) );
			s_aiManager.RegisterAIStateType( typeof( AITerrifiedComponent ),		typeof( TerrifiedState ) );
			s_aiManager.RegisterAIStateType( typeof( AILaunchedComponent ),			typeof( LaunchedState ) );
			s_aiManager.RegisterAIStateType( typeof( AIPursueComponent ),			typeof( PursueState ) );

			// These are static events, and each call adds another handler. Init is the caller, and
			// its s_isInitialized guard keeps a second successful Init from adding them again.
			AIBehavior.OnEnterState += OnStateEnter;
			AIBehavior.OnExitState += OnStateExit;
			AIBehavior.OnBehaviorEnter += OnBehaviorEnter;

			AIBehaviorStack.OnBehaviorRemoved += OnBehaviorRemoved;

			AIDecisionTreeReference.OnGetDecisionTreeData += GetDecisionTreeData;

			AIManager.OnBehaviorCreated += AIBehaviorManager.CreateAIParams;

			// Runs after all state types and handlers are registered.
			AIActionSelection.Init();
		}
		
		//===============================================================================
		// Game.ResourceManager.InitAIBehaviorData
		//===============================================================================
		static void InitAIBehaviorData( AIBehaviorBundle aiBehaviorBundle )
		{
			// For each non-null behavior, copies settings from its AIBehaviorDataComponent onto
			// the data object itself, with Priority cast to int. It also resolves the component's
			// game-data references. Behaviors without that component keep their existing field
			// values.
			for( int i = 0; i < aiBehaviorBundle.DataObjects.Count; ++i )
			{
				AIBehaviorData aiBehaviorData = aiBehaviorBundle.DataObjects[ i ];

				if( aiBehaviorData != null )
				{
					AIBehaviorDataComponent component = aiBehaviorData.Component as AIBehaviorDataComponent;
					if( component != null )
					{
						component.UpdateReferences( s_gameDataManager );

						aiBehaviorData.DebugName = component.DebugName;
						aiBehaviorData.Priority = (int)component.Priority;
						aiBehaviorData.CanBeCancelledByUser = component.CanBeCancelledByUser;
						aiBehaviorData.AllowsQueueing = component.AllowsQueueing;
						aiBehaviorData.CanBeQueuedIfLowerPriority = component.CanBeQueuedIfLowerPriority;
						aiBehaviorData.StopMovementOnEnter = component.StopMovementOnEnter;
					}

					// Looks up the node with the fixed ID -200. When a ScriptNode exists there, it
					// becomes the behavior's script node; otherwise the field is left unchanged.
					ScriptNode node = aiBehaviorData.GetNodeByID( -200 ) as ScriptNode;
					if( node != null )
					{
						aiBehaviorData.BehaviorScriptNode = node;
					}
				}
			}

			// The shared Empty component is resolved once, after the whole bundle is done.
			AIBehaviorDataComponent.Empty.UpdateReferences( s_gameDataManager );
		}
		
		//===============================================================================
		// Game.ResourceManager.InitAIDecisionTreeData
		//===============================================================================
		static void InitAIDecisionTreeData( AIDecisionTreeBundle aiDecisionTreeBundle )
		{
			// Resolves game-data references on each tree's component and on every node. A node is
			// handled as AIActionData if it is one, otherwise as AITargetingData; any other node
			// type is skipped. Only AIActionComponent actions are also checked for invalid GUIDs.
			for ( int i = 0; i < aiDecisionTreeBundle.DataObjects.Count; ++i )
			{
				AIDecisionTreeData aiDecisionTreeData = aiDecisionTreeBundle.DataObjects[ i ];

				if ( aiDecisionTreeData != null )
				{
					AIDecisionTreeDataComponent component = aiDecisionTreeData.Component as AIDecisionTreeDataComponent;
					if ( component != null )
					{
						component.UpdateReferences( s_gameDataManager );

						aiDecisionTreeData.DebugName = component.DebugName;
					}

					for ( int j = 0; j < aiDecisionTreeData.Nodes.Count; ++j )
					{
						AIActionData aiActionData = aiDecisionTreeData.Nodes[ j ] as AIActionData;

						if ( aiActionData != null )
						{
							aiActionData.Component.UpdateReferences( s_gameDataManager );
							if ( aiActionData.Component is AIActionComponent )
							{
								( aiActionData.Component as AIActionComponent ).CheckInvalidGuids();
							}
						}
						else
						{
							AITargetingData aiTargetingData = aiDecisionTreeData.Nodes[ j ] as AITargetingData;

							if ( aiTargetingData != null )
							{
								aiTargetingData.Component.UpdateReferences( s_gameDataManager );
							}
						}
					}
				}
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.OnStateEnter
		//===============================================================================
		static void OnStateEnter( AIState aiState )
		{
			// Refreshes the owner's cached is-moving flag on every state change, if the owner has
			// a Mover.
			Mover mover = aiState.Owner.GetComponent<Mover>();
			if( mover != null )
			{
				mover.UpdateCachedIsMoving( );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.OnStateExit
		//===============================================================================
		static void OnStateExit( AIState aiState )
		{
			// Only states with a positive ID go back to the AI manager. A null state, or an ID of
			// 0 or below, is ignored.
			if ( aiState != null && aiState.GetID() > 0 )
			{
				s_aiManager.FreeAIState( aiState );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.OnBehaviorEnter
		//===============================================================================
		static void OnBehaviorEnter( AIBehavior aiBehavior )
		{
			// Stop the movement of the AI if required by the associated behavior.
			if ( aiBehavior != null && aiBehavior.AIBehaviorData.StopMovementOnEnter )
			{
				// Check for a mover component and if it exists stop the movement.
				Mover mover = aiBehavior.Owner.GetComponent< Mover >();
				// Stops the mover and also disables it. Nothing in this handler turns it back on,
				// so that is left to other code.
				if ( mover != null )
				{
					mover.Stop();
					mover.enabled = false;
				}
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.OnBehaviorRemoved
		//===============================================================================
		static void OnBehaviorRemoved( AIBehavior aiBehavior )
		{
			// Frees the pooled actions held by the behavior's params according to their type, then
			// gives the behavior itself back to the AI manager last. The params are released
			// before the behavior is freed.
			if ( aiBehavior != null )
			{
				PreparingToActParams preparingToActParams = aiBehavior.AIParams as PreparingToActParams;
				if ( preparingToActParams != null )
				{
					preparingToActParams.FreeActions();
				}

				FleeCombatParams fleeCombatParams = aiBehavior.AIParams as FleeCombatParams;
				if ( fleeCombatParams != null )
				{
					fleeCombatParams.FreeActions();
				}

				// Only free the action params if the action hasn't been executed.
				if ( ( aiBehavior.AIBehaviorData != null )
					&& ( ( aiBehavior.AIBehaviorData.Component as AIBehaviorDataComponent ).BehaviorType == AIBehaviorType.QueuedAction )
					&& ( !aiBehavior.HasBeenExecuted ) )
				{
					// A QueuedAction behavior that has already executed keeps its action params.
					ActionParams actionParams = aiBehavior.AIParams as ActionParams;
					if ( actionParams != null )
					{
						actionParams.FreeActions();
					}
				}

				s_aiManager.FreeAIBehavior( aiBehavior );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.GetDecisionTreeData
		//===============================================================================
		public static Onyx.AIDecisionTreeData GetDecisionTreeData( System.Guid id )
		{
			// Also serves as the handler that decision-tree references use to resolve a GUID to
			// tree data.
			return s_aiManager.GetAIDecisionTreeData( id );
		}

		//===============================================================================
		// Game.ResourceManager.Shutdown
		//===============================================================================
		public static void Shutdown(  )
		{
			// Does nothing before Init. It does not reset s_isInitialized, so a later Init call
			// returns without reopening bundles.
			if ( !s_isInitialized )
			{
				return;
			}
			
			s_assetBundleManager.CloseAllAssetBundles( true );
		}
		
		//===============================================================================
		// Game.ResourceManager.UpdateGameDataReferences
		//===============================================================================
		public static void UpdateGameDataReferences( GameDataObject gameDataObject )
		{
			// Links components first and then resolves references, the same order
			// ReloadGameDataBundle uses for each object.
			if ( ( s_gameDataManager != null ) && ( gameDataObject != null ) )
			{
				gameDataObject.AssignComponentLinks(  );
				gameDataObject.UpdateReferences( s_gameDataManager );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.GetGameDataObjects
		//===============================================================================
		public static IEnumerable<GameDataObject> GetGameDataObjects( )
		{
			// This overload exists only in play mode. In edit mode it throws, while the
			// buffer-filling overloads fall back to the editor lookup with deep initialization.
			if ( GameState.ApplicationIsPlaying )
			{
				return ResourceManager.GetInitializedGameDataManager( ).GetGameDataObjects( );
			}
			else
			{
				throw new NotImplementedException( "This method of loading Game Data is unavailable in Edit Mode." );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.GetGameDataObjects
		//===============================================================================
		public static void GetGameDataObjects( List<GameDataObject> buffer, Type gameDataType )
		{
			if ( GameState.ApplicationIsPlaying )
			{
				// These overloads fill the caller's buffer instead of returning a new collection.
				// In edit mode they load through GameDataLookupEditor, and deepInit is true there.
				ResourceManager.GetInitializedGameDataManager( ).GetGameDataObjects( buffer, gameDataType );
			}
			else
			{
				GameDataLookupEditor.GameDataLookup.GetGameDataObjects( buffer, gameDataType, deepInit: true );
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetGameDataObjects
		//===============================================================================
		public static void GetGameDataObjects<T>( List<T> buffer )
			where T : GameDataObject
		{
			if ( GameState.ApplicationIsPlaying )
			{
				ResourceManager.GetInitializedGameDataManager( ).GetGameDataObjects( buffer );
			}
			else
			{
				GameDataLookupEditor.GameDataLookup.GetGameDataObjects( buffer, deepInit: true );
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetGameDataObjects
		//===============================================================================
		public static void GetGameDataObjects<T>( List<T> buffer, Predicate<GameDataObject> predicate )
			where T : GameDataObject
		{
			if ( GameState.ApplicationIsPlaying )
			{
				GetInitializedGameDataManager( ).GetGameDataObjects( buffer, predicate );
			}
			else
			{
				GameDataLookupEditor.GameDataLookup.GetGameDataObjects( buffer, predicate, deepInit: true );
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetGameDataObjects
		//===============================================================================
		public static void GetGameDataObjects( List<GameDataObject> buffer, Predicate<GameDataObject> predicate, Type gameDataType )
		{
			if ( GameState.ApplicationIsPlaying )
			{
				GetInitializedGameDataManager( ).GetGameDataObjects( buffer, predicate, gameDataType );
			}
			else
			{
				GameDataLookupEditor.GameDataLookup.GetGameDataObjects( buffer, predicate, gameDataType, deepInit: true );
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetFirstGameDataObject
		//===============================================================================
		public static T GetFirstGameDataObject<T>( ) where T : GameDataObject
		{
			if ( GameState.ApplicationIsPlaying )
			{
				// Play mode returns the manager's first object of type T. In edit mode the first
				// lookup entry of that type is loaded instead, or null is returned when there is
				// none.
				return ResourceManager.GetInitializedGameDataManager( ).GetFirstObjectOfTypeFound<T>( );
			}

			GameDataEntry entry = GameDataLookupEditor.GameDataLookup.GetFirstEntryByType(typeof(T));
			// The "as T" cast gives null, not an exception, when the loaded object is not a T.
			return ( entry == null ) ? null : GameDataLookupEditor.GameDataLookup.GetGameDataObject( entry, deepInit: true ) as T;
		}

		//===============================================================================
		// Game.ResourceManager.GetGameDataObject
		//===============================================================================
		public static GameDataObject GetGameDataObject( System.Guid id )
		{
			if ( GameState.ApplicationIsPlaying )
			{
				return ResourceManager.GetInitializedGameDataManager( ).GetGameDataObject( id );
			}
			else
			{
				// The edit-mode lookup by GUID is called without deepInit, unlike the other editor
				// paths here.
				return GameDataLookupEditor.GameDataLookup.GetGameDataObject( id );
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetGameDataObject
		//===============================================================================
		public static T GetGameDataObject< T >( System.Guid id ) where T : GameDataObject
		{
			if ( GameState.ApplicationIsPlaying )
			{
				return ResourceManager.GetInitializedGameDataManager( ).GetGameDataObject<T>( id );
			}
			else
			{
				// Returns null when the GUID exists but the object is not a T.
				return GameDataLookupEditor.GameDataLookup.GetGameDataObject( id ) as T;
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetFirstGameDataObject
		//===============================================================================
		public static T GetFirstGameDataObject< T >( Predicate<GameDataObject> predicate )
			where T : GameDataObject
		{
			if ( GameState.ApplicationIsPlaying )
			{
				// Both branches return the first match of the predicate that is a T. Play mode
				// goes through the manager's predicate overload.
				return ResourceManager.GetInitializedGameDataManager( ).GetGameDataObject<T>( predicate );
			}
			else
			{
				return GameDataLookupEditor.GameDataLookup.GetFirstGameDataObject<T>( predicate, deepInit: true );
			}
		}

		//===============================================================================
		// Game.ResourceManager.GetGameDataObject
		//===============================================================================
		public static GameDataObject GetGameDataObject( Predicate<GameDataObject> predicate, Type gameDataType )
		{
			if ( GameState.ApplicationIsPlaying )
			{
				return ResourceManager.GetInitializedGameDataManager( ).GetGameDataObject( predicate, gameDataType );
			}
			else
			{
				return GameDataLookupEditor.GameDataLookup.GetFirstGameDataObject( predicate, gameDataType, deepInit: true );
			}
		}

		
		//===============================================================================
		// Game.ResourceManager.ReloadGameDataBundle
		//===============================================================================
		public static void ReloadGameDataBundle( String filename )
		{
			// Hot-reloads one game-data file. A missing file is ignored. Objects are merged by ID,
			// and then each object the manager now holds for those IDs is relinked and its
			// references updated. OnGameDataReloaded fires with the filename only after all of
			// that succeeds. Alive flags are not touched, so objects missing from the new file
			// stay loaded.
			if ( File.Exists( filename ) )
			{
				try
				{
					GameDataBundle gameDataBundle = GameDataBundle.LoadJson( filename );
					s_gameDataManager.OverrideGameDataObjects( gameDataBundle.DataObjects );

					for ( int i = 0; i < gameDataBundle.DataObjects.Count; ++i )
					{
						// Looks each object up again by ID, so the relink is done on the instance
						// the manager actually holds after the merge.
						GameDataObject gameDataObject = s_gameDataManager.GetGameDataObject(  gameDataBundle.DataObjects[ i ] .ID );
						
						if ( gameDataObject != null )
						{
							gameDataObject.AssignComponentLinks(  );
							gameDataObject.UpdateReferences( s_gameDataManager );
						}
					}

					OnGameDataReloaded.Trigger( filename );
				}
				catch ( Exception e )
				{
					// Any failure in parsing or merging is logged, and the event is not triggered.
					Debug.LogException( e );
				}
			}
		}

		//===============================================================================
		// Game.ResourceManager.ReloadConversationBundle
		//===============================================================================
		public static void ReloadConversationBundle( String filename )
		{
			if ( File.Exists( filename ) )
			{
				try
				{
					// The conversation manager does the reload; here only a missing file is
					// skipped and exceptions are logged.
					s_conversationDataManager.ReloadConversationBundle( filename );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}
			}
		}

		//===============================================================================
		//Game.ResourceManager.ReloadQuestBundle
		//===============================================================================
		public static void ReloadQuestBundle( String filename )
		{
			if ( File.Exists( filename ) )
			{
				try
				{
					QuestBundle bundle = QuestBundle.LoadJson( filename );

					// Quest objects are merged into the quest manager in place of the ones with
					// matching IDs, the way game data is overridden.
					s_questDataManager.OverrideQuestObjects( bundle.DataObjects );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}
			}
		}

		//===============================================================================
		//Game.ResourceManager.ReloadGlobalScriptBundle
		//===============================================================================
		public static void ReloadGlobalScriptBundle( String filename )
		{
			if ( File.Exists( filename ) )
			{
				try
				{
					// Unlike ReloadDataBundles, this adds the file's scripts without clearing the
					// store first.
					GlobalScriptBundle bundle = GlobalScriptBundle.LoadJson( filename );

					s_globalScriptDataManager.AddGlobalScriptData( bundle.GlobalScripts );
					s_globalScriptDataManager.AddGlobalExpressionData( bundle.GlobalExpressions );
					s_globalScriptDataManager.AddGlobalPreferenceData( bundle.GlobalPreferences );
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
				}
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadAsset
		//===============================================================================
		static Object LoadAsset( String assetPath, AssetBundleHint bundleHint )
		{
			// Uncached bundle lookup limited to the bundles opened for this hint. If the hint has
			// no entry, the list stays null and is passed on as is.
			List<int> hashesList = null;
			s_bundleHashLookup.TryGetValue( bundleHint, out hashesList );

			return s_assetBundleManager.LoadAsset( assetPath, hashesList ); 
		}
		
		//===============================================================================
		// Game.ResourceManager.LoadAssetAsync
		//===============================================================================
		static public AssetBundleRequest LoadAssetAsync( String assetPath, AssetBundleHint bundleHint )
		{
			// The clone suffix is removed so a clone's name maps back to its source asset. The
			// request key is only the file name without extension, so "Props/A/Door.prefab" and
			// "Props/B/Door.prefab" share the key "Door" and the same request.
			assetPath = GameUtilities.RemoveClone( assetPath );
			String assetName = Path.GetFileNameWithoutExtension( assetPath );

			AssetBundleRequest request = null;

			// Turns out that sometimes this request will return before
			// setting things to "done", causing requests to get stuck.
			if( s_asyncAssetRequests.TryGetValue( assetName, out request ) )
			{
				// A null entry is dropped so that a new request replaces it.
				if( request == null )
				{
					s_asyncAssetRequests.Remove( assetName );
				}
			}

			// Start a new asset request, if one doesn't already exist
			if( request == null )
			{
				List<int> hashesList = null;
				s_bundleHashLookup.TryGetValue( bundleHint, out hashesList );

				// Starts a new load only when no live request exists for this name. An existing
				// request is returned as is, even if it has already finished, until it is removed.
				request = s_assetBundleManager.LoadAssetAsync( assetPath, hashesList );

				// Add cannot find a duplicate key here, because any entry for this name was either
				// returned above or removed.
				s_asyncAssetRequests.Add( assetName, request );
			}

			return request;
		}

		//===============================================================================
		// Game.ResourceManager.GetAllAssetNames
		//===============================================================================
		public static string[] GetAllAssetNames(AssetBundleHint bundle)
		{
			// Concatenates the asset names of every bundle opened for the hint, in the order the
			// bundles were opened.
			List<int> hashesList = null;
			s_bundleHashLookup.TryGetValue(bundle, out hashesList);
							
			List<string> allAssetNames = new List<string>();
			for( int i = 0; i < hashesList.Count; ++i )
			{
				allAssetNames.AddRange( s_assetBundleManager.GetAllAssetNames( hashesList[ i ] ) );
			}

			return allAssetNames.ToArray();
		}

		//===============================================================================
		// Game.ResourceManager.LoadTexture
		//===============================================================================
		static public Texture LoadTexture( String assetPath, AssetBundleHint bundleHint )
		{
			// First try to load the texture from a mod folder directly (not going through the bundles at all).
			// I'm explicitly going in the reverse order of mods so dependent mods will override envs etc.
			Texture foundTexture;
			// Builds a relative file path for the mod search. A leading "Assets/" is removed, and
			// ".png" is added when there is no extension, so "Textures/Rock" becomes
			// "Textures/Rock.png".
			string textureAssetPath = assetPath;
			if (textureAssetPath.StartsWith("Assets/"))
			{
				textureAssetPath = textureAssetPath.Substring("Assets/".Length);		// Some mods might be passing in full texture names which start with Assets/
			}
			if (Path.HasExtension(textureAssetPath) == false)
			{
				textureAssetPath = Path.ChangeExtension(textureAssetPath, "png");
			}

			// Mods are searched last-first, and the first file found wins. A texture loaded this
			// way is a new Texture2D and is not put in the weak cache.
			foreach (string modPath in ModManager.GetAbsoluteModPaths(ModLoadType.DoesNotAffectGameplay).AsEnumerable().Reverse())
			{
				string absolutePath = FileUtility.CombinePath(modPath, textureAssetPath);
				foundTexture = LoadTextureFromPathRaw(absolutePath);
				if (foundTexture != null)
				{
					return foundTexture;
				}
			}

			// Ok, this is not from a mod, so go through the bundles.
			Object ao = LoadAsset( assetPath, bundleHint, instantiate: false ); 
			// The bundle lookup uses the original assetPath, not the adjusted one. A non-texture
			// asset gives null here.
			foundTexture = ao as Texture;
			return foundTexture;
		}

		//===============================================================================
		// ResourceManager.MakeTexturePathAbsolute
		//===============================================================================
		public static string MakeTexturePathAbsolute(string assetPath)
		{
			// Null or empty input gives an empty string. Otherwise the lowercased path is checked
			// inside each mod, last-first. If no mod has the file, the path under
			// Application.dataPath is returned without checking that it exists.
			if (string.IsNullOrEmpty(assetPath))
			{
				return string.Empty;
			}

			assetPath = assetPath.ToLowerInvariant();

			// Find the texture either in a mod folder or in 'data'
			foreach (string modPath in ModManager.GetAbsoluteModPaths(ModLoadType.DoesNotAffectGameplay).AsEnumerable().Reverse())
			{
				string absolutePath = FileUtility.CombinePath(modPath, assetPath);
				if (File.Exists(absolutePath))
				{
					return absolutePath;
				}
			}

			return FileUtility.CombinePath(Application.dataPath, assetPath);
		}

		//===============================================================================
		// Game.ResourceManager.LoadTextureFromPath
		//===============================================================================
		static public Texture LoadTextureFromPath( String assetPath )
		{
			// This asset path may either be relative to the 'data' folder, or relative to a mod folder
			assetPath = MakeTexturePathAbsolute(assetPath);

			// Now that we have an absolute path, we can call LoadTextureFromPathRaw...
			Texture foundTexture = LoadTextureFromPathRaw(assetPath);
			return foundTexture;
		}

		//===============================================================================
		// Game.ResourceManager.LoadTextureFromPathRaw
		//===============================================================================
		static public Texture LoadTextureFromPathRaw( String path )
		{
			// This assumes the path is normalized and made absolute already...
			String assetPath = path.ToLowerInvariant();
			// Only a relative path is combined with the data folder, using the lowercased form. A
			// rooted path is used exactly as given.
			string fileLoadingPath = path;

			if (Path.IsPathRooted(fileLoadingPath) == false)
			{
				// Make relative to the application data path
				fileLoadingPath = FileUtility.CombinePath( Application.dataPath, assetPath );
			}

			// A missing file returns null before any texture is created.
			if (File.Exists(fileLoadingPath) == false)
			{
				return null;
			}

			try
			{
				// The 1x1 texture is a placeholder that LoadImageIntoTexture resizes to the image.
				// Each call creates a new texture, and nothing here caches or destroys it.
				Texture2D foundTexture = new Texture2D( 1, 1 );
				foundTexture.name = "WwwLoadedTexture";
				// This is to work around a bug in Unity where it doesn't handle Chinese characters on Windows in WWW calls...
				using (WWW www = new WWW(TextUtils.LiteEscapeUrl("file://" + fileLoadingPath)))
				{
					// The function GetTextureFromPath has a try/catch which we can rely upon to return null
					// since LoadImageIntoTexture doesn't return a value but probably raises an exception...
					www.LoadImageIntoTexture( foundTexture );
				}
				return foundTexture;
			}
			catch
			{
				// Any failure while reading the image is logged with the original path and gives
				// null.
				Debug.Log( "Error loading texture: " + path );
				return null;
			}
		}

		//===============================================================================
		// Game.ResourceManager.LoadAsset
		//===============================================================================
		static public Object LoadAsset( String assetPath, AssetBundleHint bundleHint, bool instantiate = false, RootObjectContainer.ContainerType ContainerTypeToParentUnder = RootObjectContainer.ContainerType.LocalScene )
		{
			// Cached, public path for loading bundle assets. With instantiate set, the result is a
			// new copy parented under ContainerTypeToParentUnder, and the cached asset itself is
			// never handed out.
			if ( assetPath == null )
			{
				throw new System.ArgumentNullException( "assetPath" );
			}
			
			if ( assetPath.Contains("texture (alphaclip)") && instantiate != instantiate )
			{
				return null;
			}

			Object foundAsset = null;
			// The clone suffix is removed so a clone's name resolves to its source asset.
			assetPath = GameUtilities.RemoveClone( assetPath );

			// The cache key is the lowercased file name without extension:
			// "Art/Props/Barrel_01.prefab" becomes "barrel_01". Two paths ending in the same file
			// name share one cache entry.
			String assetName = Path.GetFileNameWithoutExtension( assetPath ).ToLowerInvariant(  );
			
			WeakReference weakref = null;

			// A live cached asset is returned at once. A null WeakReference or a destroyed or
			// collected target removes the entry, and the asset is then loaded fresh.
			if ( s_loadedAssets.TryGetValue( assetName, out weakref ))
			{
				if ( weakref == null )
				{
					s_loadedAssets.Remove( assetName );
				}
				else
				{
					UnityEngine.Object asset = weakref.Target as UnityEngine.Object;
					// Unity's == treats a destroyed Object as null, so this check also catches
					// assets that were unloaded.
					if ( asset == null )
					{
						s_loadedAssets.Remove( assetName );
					}
					else
					{
						if ( instantiate )
						{
							foundAsset = InstantiateObject<Object>( asset, ContainerTypeToParentUnder );
						}
						else
						{
							foundAsset = asset;
						}

						return foundAsset;
					}
				}
			}

			// Cache miss: a synchronous load from the hint's bundles.
			foundAsset = LoadAsset( assetPath, bundleHint ); 

			if ( foundAsset != null )
			{
				// The loaded prefab's InstanceID is marked as coming from a prefab and its GUID
				// validated. Copies made from it are marked otherwise in InstantiateObject.
				if ( foundAsset is GameObject )
				{
					GameObject gameObject = foundAsset as GameObject;
					InstanceID instanceID = gameObject.GetComponent<InstanceID>();
					if ( instanceID != null )
					{
						instanceID.IsFromPrefab = true;
						instanceID.ValidateGUID();
					}
				}
				else if ( foundAsset is Component )
				{
					Component component = foundAsset as Component;
					InstanceID instanceID = component.GetComponent<InstanceID>();
					if ( instanceID != null )
					{
						instanceID.IsFromPrefab = true;
						instanceID.ValidateGUID();
					}
				}

				WeakReference newWeakRef = new WeakReference( foundAsset );
				// Add is safe: any earlier entry under this key was removed above, or the method
				// already returned.
				s_loadedAssets.Add( assetName, newWeakRef );
			}
			else
			{
				if (foundAsset == null)
				{
					return null;
				}
			}

			// Instantiation happens after caching, so the cache always holds the prefab, never the
			// copy.
			if ( instantiate )
			{
				foundAsset = InstantiateObject<Object>( foundAsset, ContainerTypeToParentUnder );
			}

			return foundAsset;
		}
		
		//===============================================================================
		// Game.ResourceManager.StopAssetAsyncRequest
		//===============================================================================
		public static void StopAssetAsyncRequest( String assetName )
		{
			// Removes only the extension and not the clone suffix. The request dictionary ignores
			// case.
			assetName = Path.GetFileNameWithoutExtension( assetName );

			s_asyncAssetRequests.Remove( assetName );
		}

		//===============================================================================
		// Game.ResourceManager.LoadAssetFromAsyncRequest
		//===============================================================================
		static public Object LoadAssetFromAsyncRequest( String assetName, AssetBundleRequest request, bool instantiate )
		{
			// Returns null until the request finishes, and leaves it registered so the caller can
			// poll again.
			if ( request.isDone )
			{
				// Uses the same lowercased key form as LoadAsset, so both paths share cache
				// entries.
				String lookupAssetName = Path.GetFileNameWithoutExtension( assetName ).ToLowerInvariant(  );
				Object foundAsset = request.asset;

				WeakReference weakref = null;
				if ( s_loadedAssets.TryGetValue ( lookupAssetName, out weakref) )
				{
					// A stale entry is only removed here. The asset from this request is added on
					// a later load rather than now.
					if (weakref == null || weakref.Target == null)
					{
						s_loadedAssets.Remove( lookupAssetName );
					}
					else
					{
						// A live cached asset takes precedence over the request's result, so
						// callers share one instance.
						foundAsset = weakref.Target as UnityEngine.Object;
					}
				}
				else
				{
					// Caches the request's result. If the asset is null, the entry holds a null
					// target, and the next LoadAsset for this name drops it.
					WeakReference newWeakRef = new WeakReference( foundAsset );
					s_loadedAssets.Add( lookupAssetName, newWeakRef );
				}

				// The lowercased key still finds the entry because the request dictionary ignores
				// case.
				s_asyncAssetRequests.Remove( lookupAssetName );

				if ( foundAsset == null )
				{
					UnityEngine.Debug.LogError("LoadAssetFromAsyncRequest(): Despite having completed, the async AssetBundleRequest for asset " + assetName + " returned NULL.");
					return null;
				}

				// Copies go under the default LocalScene container.
				if ( instantiate )
				{
					foundAsset = InstantiateObject<Object>( foundAsset );
				}

				return foundAsset;
			}

			return null;
		}
		
		//===============================================================================
		// Game.ResourceManager.IsAssetLoaded
		//===============================================================================
		static public bool IsAssetLoaded ( String assetName )
		{
			// Note: there's no point of doing this anymore because in the editor,
			// it leaks WeakReferences and it's not a problem on the consoles.

			return true;
		}

		//===============================================================================
		// Game.ResourceManager.RemoveNullEntriesFromAssetCache
		//===============================================================================
		public static void RemoveNullEntriesFromAssetCache()
		{
			// Sweeps entries whose WeakReference is null or whose target is destroyed or
			// collected. It uses its own local list rather than the shared scratch list.
			List<string> removeList = new List<string>();
			foreach (KeyValuePair<String, WeakReference> item in s_loadedAssets)
			{
				if (item.Value != null)
				{
					Object obj = item.Value.Target as Object;
				
					if ( obj == null )
					{
						removeList.Add( item.Key );
					}
				}
				else
				{
					removeList.Add( item.Key );
				}
			}

			foreach ( String assetName in removeList )
			{
				s_loadedAssets.Remove( assetName );
			}
		}

		//===============================================================================
		// Game.ResourceManager.CreateEmptyGameObject
		//===============================================================================
		public static GameObject CreateEmptyGameObject( String name )
		{
			// Sets the name after CreateEmptyGameObject has already parented the object.
			GameObject gameObject = CreateEmptyGameObject(  );
			
			gameObject.name = name;

			return gameObject;
		}

		//===============================================================================
		// Game.ResourceManager.CreateEmptyGameObject
		//===============================================================================
		public static GameObject CreateEmptyGameObject(  )
		{
			// Outside play mode the object stays at the scene root. In play mode it goes under the
			// LocalScene container when that container exists.
			GameObject gameObject = new GameObject(  );
			
			// Add it to our containers.
			if ( Application.isPlaying )
			{
				RootObjectContainer RootContainer = RootObjectContainer.GetRootObjectContainer( RootObjectContainer.ContainerType.LocalScene );
				if ( RootContainer )
				{
					RootContainer.ParentGameObjectToRootContainer( gameObject );
				}
			}

			return gameObject;
		}

		//===============================================================================
		// Game.ResourceManager.InstantiateObject
		//===============================================================================
		public static T InstantiateObject< T >( UnityEngine.Object asset, RootObjectContainer.ContainerType ContainerTypeToParentUnder = RootObjectContainer.ContainerType.LocalScene ) where T : UnityEngine.Object
		{
			// A GameObject or Component asset is copied at its own stored position and rotation;
			// any other asset uses the origin and identity rotation.
			Transform xform = null;
			if ( asset is GameObject )
			{
				xform = ( asset as GameObject ).transform;
			}
			else if ( asset is Component )
			{
				xform = ( asset as Component ).transform;
			}
		
			// Instantiate copy our asset.
			if ( xform != null )
			{
				return InstantiateObject<T>( asset, xform.position, xform.rotation, ContainerTypeToParentUnder);
			}
			else
			{
				return InstantiateObject<T>( asset, Vector3.zero, Quaternion.identity, ContainerTypeToParentUnder);
			}
		}

		//===============================================================================
		// Game.ResourceManager.InstantiateObject
		//===============================================================================
		public static T InstantiateObject<T>( UnityEngine.Object asset, Vector3 position, Quaternion rotation, RootObjectContainer.ContainerType ContainerTypeToParentUnder = RootObjectContainer.ContainerType.LocalScene) where T : UnityEngine.Object
		{
			//Validate our asset before we clone it.
			T replacement = null;
			
			// replacement is simply the asset cast to T.
			if ( replacement == null )
			{
				replacement = asset as T;
			}

			T clone = null;
			// Scene objects are cloned with a position and rotation. Other assets such as
			// materials are plain copies with no GameObject to fix up.
			if ( ( asset is GameObject ) || ( asset is Component ) )
			{
				if ( Application.isPlaying )
				{
					// Instantiate our clone in Temporary, which will disable the object if it's not explicitly parented elsewhere
					RootObjectContainer Tempcontainer = RootObjectContainer.GetRootObjectContainer( RootObjectContainer.ContainerType.Temporary );
					// The clone is created under Temporary first and moved to its real container
					// further down.
					clone = UnityEngine.Component.Instantiate( replacement, position, rotation, Tempcontainer.gameObject.transform );
				}
				else
				{
					clone = UnityEngine.Component.Instantiate( replacement, position, rotation );
				}
			}
			else
			{
				clone = UnityEngine.Object.Instantiate( replacement );
			}

			GameObject cloneGO = null;
			if ( clone is GameObject )
			{
				cloneGO = clone as GameObject;
			}
			else if ( clone is Component )
			{
				cloneGO = ( clone as Component ).gameObject;
			}

			if ( cloneGO != null )
			{
				// Copies are marked as not from a prefab and their GUID validated, which is the
				// reverse of the flag LoadAsset sets on the prefab itself.
				InstanceID instanceID = cloneGO.GetComponent<InstanceID>();
				if ( instanceID != null )
				{
					instanceID.IsFromPrefab = false;
					instanceID.ValidateGUID();

					if ( cloneGO.activeSelf == false )
					{
						// The warning fires when the copy's own active flag is off.
						String message = "GameResources.Instantiate(): Instantiated '" + cloneGO.name + "' from '" + asset.name + "', which is marked Disabled. This will cause duplicate GUID issues!";
						UIDebug.LogOnScreenWarning( message, cloneGO, UIDebug.Department.Programming );
					}
				}

				Persistence persistence = cloneGO.GetComponent<Persistence>();
				if ( persistence != null )
				{
					// A copy made at runtime is flagged as not being a native scene object for
					// persistence.
					persistence.IsNativeSceneObject = false;
				}
			
				if ( Application.isPlaying )
				{
					// Get the ContainerTypeToParentUnder where we need to parent the clone
					RootObjectContainer container = null;
					// If the requested container does not exist, the clone stays under Temporary.
					container = RootObjectContainer.GetRootObjectContainer( ContainerTypeToParentUnder );
					if ( container )
					{
						container.ParentGameObjectToRootContainer( cloneGO );
					}
				}
			}
			
			return clone;
		}

		//===============================================================================
		// Game.ResourceManager.DestroyGameObject
		//===============================================================================
		public static void DestroyGameObject( GameObject obj )
		{
			// Unity's bool test skips null and already-destroyed objects. MarkForDestroy is called
			// while the object still exists. Unity's Destroy takes effect later in the frame,
			// while the DestroyImmediate versions remove the object at once.
			if ( obj )
			{
				Persistence persistence = obj.GetComponent<Persistence>();
				if ( persistence != null )
				{
					persistence.MarkForDestroy();
				}

				UnityEngine.GameObject.Destroy( obj );
			}
		}

		//===============================================================================
		// Game.ResourceManager.DestroyGameObject
		//===============================================================================
		public static void DestroyGameObject( GameObject obj, float time )
		{
			if ( obj )
			{
				Persistence persistence = obj.GetComponent<Persistence>();
				if ( persistence != null )
				{
					persistence.MarkForDestroy();
				}

				// Same as the overload above, but the actual destruction is delayed by time
				// seconds. Persistence is marked right away.
				UnityEngine.GameObject.Destroy( obj, time );
			}
		}

		//===============================================================================
		// Game.ResourceManager.DestroyGameObjectImmediate
		//===============================================================================
		public static void DestroyGameObjectImmediate( GameObject obj, bool allowDestroyingAssets )
		{
			// Unlike the other overloads, this one has no liveness check, so obj must be a live
			// GameObject. allowDestroyingAssets is passed to Unity and allows destroying asset
			// objects, not just scene instances.
			Persistence persistence = obj.GetComponent<Persistence>();
			if ( persistence != null )
			{
				persistence.MarkForDestroy();
			}

			UnityEngine.GameObject.DestroyImmediate( obj, allowDestroyingAssets );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyGameObjectImmediate
		//===============================================================================
		public static void DestroyGameObjectImmediate( GameObject obj )
		{
			if ( obj )
			{
				Persistence persistence = obj.GetComponent<Persistence>();
				if ( persistence != null )
				{
					persistence.MarkForDestroy();
				}

				UnityEngine.GameObject.DestroyImmediate( obj );
			}
		}

		//===============================================================================
		// Game.ResourceManager.DestroyComponent
		//===============================================================================
		public static void DestroyComponent( Component component )
		{
			// Logs an error for a Transform but does not return; the Destroy call is still made.
			if ( component is Transform )
			{
				UnityEngine.Debug.LogError( "Can't destroy Transform component of '" + component.name + "'.", component );
			}

			if ( component )
			{
				// The GameObject is captured before destruction. SignalComponentAddRemove then
				// re-runs CacheComponents on its remaining behaviors. With deferred Destroy the
				// component still exists during that call, while the Immediate variant removes it
				// first.
				GameObject go = component.gameObject;
				UnityEngine.Component.Destroy( component );

				SignalComponentAddRemove( go );
			}
		}

		//===============================================================================
		// Game.ResourceManager.DestroyComponentImmediate
		//===============================================================================
		public static void DestroyComponentImmediate( Component component )
		{
			if ( component is Transform )
			{
				UnityEngine.Debug.LogError( "Can't destroy Transform component of '" + component.name + "'.", component );
			}

			if ( component )
			{
				GameObject go = component.gameObject;
				UnityEngine.Component.DestroyImmediate( component );

				SignalComponentAddRemove( go );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.DestroyComponent<T>
		//===============================================================================
		public static void DestroyComponent<T>( GameObject gameObject ) where T : UnityEngine.Component
		{
			// Only the first component of type T on the GameObject is destroyed.
			T component = gameObject.GetComponent<T>(  );

			if ( component != null )
			{
				DestroyComponent( component );
			}
		}
		
		//===============================================================================
		// Game.ResourceManager.DestroyGenericObject
		//===============================================================================
		public static void DestroyGenericObject( Object obj )
		{
			// GameObjects and Components go through the helpers above, so Persistence marking and
			// component signalling still happen. Any other live Object is destroyed directly.
			if ( obj is GameObject )
			{
				DestroyGameObject( obj as GameObject );
			}
			else if ( obj is Component )
			{
				DestroyComponent( obj as Component );
			}
			else if ( obj )
			{
				UnityEngine.Object.Destroy( obj );
			}
		}

		//===============================================================================
		// Game.ResourceManager.DestroyGenericObjectImmediate
		//===============================================================================
		public static void DestroyGenericObjectImmediate( Object obj )
		{
			if ( obj is GameObject )
			{
				DestroyGameObjectImmediate( obj as GameObject );
			}
			else if ( obj is Component )
			{
				DestroyComponentImmediate( obj as Component );
			}
			else if ( obj )
			{
				UnityEngine.Object.DestroyImmediate( obj );
			}
		}

		//===============================================================================
		// Game.ResourceManager.DestroyTexture
		//===============================================================================
		public static void DestroyTexture( Texture texture )
		{
			// These wrappers call Unity's Destroy directly, with no liveness check. The Immediate
			// forms also pass allowDestroyingAssets on.
			Object.Destroy( texture );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyTextureImmediate
		//===============================================================================
		public static void DestroyTextureImmediate (Texture texture, bool allowDestroyingAssets = false )
		{
			Object.DestroyImmediate( texture, allowDestroyingAssets );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyMesh
		//===============================================================================
		public static void DestroyMesh( Mesh mesh )
		{
			Object.Destroy( mesh );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyMeshImmediate
		//===============================================================================
		public static void DestroyMeshImmediate( UnityEngine.Mesh mesh, bool allowDestroyingAssets = false )
		{
			UnityEngine.Object.DestroyImmediate( mesh, allowDestroyingAssets );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyMaterial
		//===============================================================================
		public static void DestroyMaterial( Material material )
		{
			Object.Destroy( material );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyMaterialImmediate
		//===============================================================================
		public static void DestroyMaterialImmediate( Material material, bool allowDestroyingAssets = false )
		{
			UnityEngine.Object.DestroyImmediate( material, allowDestroyingAssets );
		}

		//===============================================================================
		// Game.ResourceManager.DestroyScriptableObject
		//===============================================================================
		public static void DestroyScriptableObject( UnityEngine.ScriptableObject scriptableObject )
		{
			UnityEngine.Object.Destroy( scriptableObject );
		}
		
		//===============================================================================
		// Game.ResourceManager.DestroyAudioClip
		//===============================================================================
		public static void DestroyAudioClip( UnityEngine.AudioClip audioClip )
		{
			UnityEngine.Object.Destroy( audioClip );
		}
		
		//===============================================================================
		// Game.ResourceManager.DestroyAssetBundle
		//===============================================================================
		public static void DestroyAssetBundle( UnityEngine.AssetBundle assetBundle )
		{
			UnityEngine.Object.Destroy( assetBundle );
		}

		//===============================================================================
		// Game.ResourceManager.FindObjectsOfType
		//===============================================================================
		public static T[] FindObjectsOfType<T>( ) where T : UnityEngine.Object
		{
			// Thin wrappers over Unity's scene-wide searches.
			return UnityEngine.Object.FindObjectsOfType<T>(  );
		}
		

		//===============================================================================
		// Game.ResourceManager.FindObjectOfType
		//===============================================================================
		public static T FindObjectOfType< T >( ) where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>(  );
		}

		//===============================================================================
		// Game.ResourceManager.GetOrAddComponent
		//===============================================================================
		public static T GetOrAddComponent<T>( this GameObject owner ) where T : UnityEngine.Component
		{
			// An extension method. Unity's == also treats a destroyed GameObject as null, so this
			// throws in that case too. A new component goes through AddComponent so that the other
			// behaviors recache.
			if ( owner == null )
			{
				throw new System.ArgumentNullException("owner");
			}

			T component = owner.GetComponent<T>();
			if ( component == null )
			{
				return AddComponent<T>( owner );
			}

			return component;

		}

		//===============================================================================
		// Game.ResourceManager.AddComponent
		//===============================================================================
		public static T AddComponent<T>( GameObject owner ) where T : UnityEngine.Component
		{
			// A dead owner gives null. If Unity returns null from AddComponent, an existing
			// component of the type is returned instead, and no signal is sent.
			T newComponent = null;
			if ( owner )
			{
				newComponent = owner.AddComponent<T>(  );
				if ( newComponent != null )
				{
					SignalComponentAddRemove( owner );
				}
				else
				{
					newComponent = owner.GetComponent<T>();
				}
			}

			return newComponent;
		}

		//===============================================================================
		// Game.ResourceManager.AddComponent
		//===============================================================================
		public static UnityEngine.Component AddComponent( GameObject owner, System.Type componentType )
		{
			// Same rules as the generic AddComponent, with the type given at runtime.
			UnityEngine.Component newComponent = null;
			if ( owner )
			{
				newComponent = owner.AddComponent( componentType );
				if ( newComponent != null )
				{
					SignalComponentAddRemove( owner );
				}
				else
				{
					newComponent = owner.GetComponent( componentType );
				}
			}

			return newComponent;
		}

		//===============================================================================
		// Game.ResourceManager.SignalComponentAddRemove
		//===============================================================================
		static void SignalComponentAddRemove( UnityEngine.GameObject owner )
		{
			// Calls CacheComponents on every live OnyxBehavior of owner after one of its
			// components is added or removed.
			try
			{
				// First call CacheComponents on every OnyxBehavior
				// because they may need information from other OnyxBehaviors to setup properly.
				// We're using the static ResourceManager semi-static list in order to avoid allocations.
				// We explicitly clear it after we are done here.
				owner.GetComponents<OnyxBehavior>( s_onyxBehaviorList );
				// Unity's GetComponents fills the shared list with this owner's behaviors. The
				// finally block clears it even if a CacheComponents call throws, so it holds no
				// references afterwards. The exception still propagates to the caller.
				for ( int i = 0; i < s_onyxBehaviorList.Count; ++i )
				{
					OnyxBehavior component = s_onyxBehaviorList[ i ];
					if ( component )
					{
						component.CacheComponents(  );
					}
				}
			}
			finally
			{
				s_onyxBehaviorList.Clear();
			}
		}

		//===============================================================================
		// GetTrapPrefab
		//===============================================================================
		public static GameObject GetTrapPrefab(string prefabFilename)
		{
			// Null or empty names give null. Hits come from the strong cache, and misses load from
			// the Items bundles. A name that fails to load is not remembered, so it is tried again
			// on every call.
			if (string.IsNullOrEmpty(prefabFilename))
			{
				return null;
			}

			GameObject fromCacheObject = null;
			if (m_trapPrefabCache.TryGetValue(prefabFilename, out fromCacheObject))
			{
				return fromCacheObject;
			}
			else
			{
				fromCacheObject = LoadAsset(prefabFilename, AssetBundleHint.Items, instantiate: false) as GameObject;
				if (fromCacheObject != null)
				{
					m_trapPrefabCache.Add(prefabFilename, fromCacheObject);
					return fromCacheObject;
				}
				else
				{
					return null;
				}
			}
		}

		//===============================================================================
		// GetProjectilePrefab
		//===============================================================================
		public static GameObject GetProjectilePrefab(string prefabFilename)
		{
			// Same caching rules as GetTrapPrefab, loading from the Projectiles bundles.
			if (string.IsNullOrEmpty(prefabFilename))
			{
				return null;
			}

			GameObject fromCacheObject = null;
			if (m_projectilePrefabCache.TryGetValue(prefabFilename, out fromCacheObject))
			{
				return fromCacheObject;
			}
			else
			{
				fromCacheObject = LoadAsset(prefabFilename, AssetBundleHint.Projectiles, instantiate: false) as GameObject;
				if (fromCacheObject != null)
				{
					m_projectilePrefabCache.Add(prefabFilename, fromCacheObject);
					return fromCacheObject;
				}
				else
				{
					return null;
				}
			}
		}

		//===============================================================================
		// GetEffectsPrefab
		//===============================================================================
		public static GameObject GetEffectsPrefab(string prefabFilename, GameDataObject context = null)
		{
			// Same caching as the other prefab getters, loading from the VFX bundles. On failure
			// it also shows an on-screen warning for the Art department, passing 10f as the extra
			// argument. When context is given, the warning includes that object's DebugName.
			if (string.IsNullOrEmpty(prefabFilename))
			{
				return null;
			}

			GameObject cachedObject = null;
			if (m_effectsPrefabCache.TryGetValue(prefabFilename, out cachedObject))
			{
				return cachedObject;
			}
			else
			{
				Object loadedObject = LoadAsset(prefabFilename, AssetBundleHint.VFX, instantiate: false);
				cachedObject = loadedObject as GameObject;
				if (cachedObject != null)
				{
					m_effectsPrefabCache.Add(prefabFilename, cachedObject);
					return cachedObject;
				}
				else
				{
					if (context != null)
					{
						UIDebug.LogOnScreenWarning("Could not load effect '" + prefabFilename + "' (referenced by '" + context.DebugName + "').", UIDebug.Department.Art, 10f);
					}
					else
					{
						UIDebug.LogOnScreenWarning("Could not load effect '" + prefabFilename + "'.", UIDebug.Department.Art, 10f);
					}
					return null;
				}
			}
		}
		
		public static void ToggleDisplayDebug()
		{
		}

		public static void DisplayDebugInfo()
		{
		}

		public static void DebugClear()
		{
		}
	}
}
