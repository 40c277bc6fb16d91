using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;
using Game;
using Game.UI;
using Game.GameData;


public static class ProductConfiguration
{
	/// <summary>
	/// Current product version, major.minor.patch
	/// </summary>
	public static readonly ProductVersion ProductVersion = new ProductVersion( 4, 1, 1 );
	/// <summary>
	/// The package the content is compiled with (i.e. the content we have).
	/// </summary>
	public static readonly ProductPackage CurrentPackage = ProductPackage.BaseGame;

	/// <summary>
	/// Product version where we have FULLY broken backwards compatility for saves, 
	/// this happens when we delete (as in cleaning up unused stuff) something in our core data structures
	/// </summary>
	public static readonly ProductVersion LastBreakingVersion = new ProductVersion( 1, 2, 0 );

	static ProductPackage m_activePackage = ProductPackage.BaseGame;

	/// Index of each package, Count is the total number of packages
	public enum PackageIndex
	{
		BaseGame,
		BackerBeta,
		LAX1,
		LAX2,
		LAX3,
		LAX4,
		LAXA,
		LAXB,
		LAXC,
		LAXD,
		Unused,
		LAXE,
		LAXF,
		LAXG,
		LAXH,
		LAXI,

		Count,
	};

	/// <summary>
	/// List of package data updates which are available for purchase
	/// </summary>
	public static List< AvailablePackage > AvailablePackages = new List< AvailablePackage >( );
	/// <summary>
	/// Callbacks that trigger when the available packages has been updated
	/// </summary>
	public static OnyxEvent OnAvailablePackagesChanged = new OnyxEvent( );

	/// <summary>
	/// To allow us to use Game.StringTableManager, need to protect it.
	/// </summary>
	static bool m_hasInitializedActivePackage = false;

	static ProductConfiguration( )
	{
		SetDefaultAvailablePackages( );
	}

	public class AvailablePackage
	{
		public AvailablePackage( ProductPackage package, int titleID, int descriptionID )
		{
			m_packageID = package;
			m_titleID = titleID;
			m_descriptionID = descriptionID;
		}

		public AvailablePackage( ProductPackage package, string title, string description )
		{
			m_packageID = package;
			m_overrideTitleString = title;
			m_overrideDescriptionString = description;
		}

		public AvailablePackage( PackageModel model )
		{
			m_packageID = model.Type;
			m_overrideTitleString = model.Title;
			m_overrideDescriptionString = model.Desc;
		}
		
		public ProductPackage GetPackage( )
		{
			return m_packageID;
		}

		public string GetTitle( )
		{
			if( !string.IsNullOrEmpty( m_overrideTitleString ) )
				return m_overrideTitleString;
			return StringTableManager.GetText( StringTableType.Gui, m_titleID );
		}

		public string GetDestription( )
		{
			if( !string.IsNullOrEmpty( m_overrideDescriptionString ) )
				return m_overrideDescriptionString;
			return StringTableManager.GetText( StringTableType.Gui, m_descriptionID );
		}

		ProductPackage m_packageID;
		int m_titleID;
		int m_descriptionID;

		string m_overrideTitleString;
		string m_overrideDescriptionString;
	}


	/// <summary>
	/// Package getter, this is not always that of which we say we have, mostly used internally
	/// but there are exceptions (rendering in package centric GUI etc..)
	/// </summary>
	public static ProductPackage ActivePackage {
		get {
			EnsurePackagesInitialized( );
			return m_activePackage;
		}
		set {
			m_activePackage = value;
		}
	}

	/// <summary>
	/// Given product versions check if current game version is valid
	/// </summary>
	public static bool CheckVersionValid( string min, string max )
	{
		return CheckVersionValid( ProductVersion, min, max );
	}
	
	/// <summary>
	/// Given product versions check if given version is valid, a bound that does not parse is ignored
	/// </summary>
	public static bool CheckVersionValid( ProductVersion current, string min, string max )
	{
		ProductVersion minVersion, maxVersion;
		bool minStart = ProductVersion.TryParse( min, out minVersion );
		bool maxFinal = ProductVersion.TryParse( max, out maxVersion );

		if( minStart && maxFinal )
		{
			return minVersion <= current && maxVersion >= current;
		}
		
		if( minStart )
		{
			return minVersion <= current;
		}
		
		if( maxFinal )
		{
			return maxVersion >= current;
		}

		return true;
	}

	/// <summary>
	/// Given product versions check if current game version is valid
	/// </summary>
	public static bool CheckVersionValid( ProductVersion min, ProductVersion max )
	{
		return CheckVersionValid( ProductVersion, min, max );
	}

	/// <summary>
	/// Given product versions check if given version is valid
	/// </summary>
	public static bool CheckVersionValid( ProductVersion current, ProductVersion min, ProductVersion max )
	{
		return min <= current && max >= current;
	}


	/// <summary>
	/// package folder names, one per package index
	/// separate to allow computation of combined path
	/// </summary>
	public readonly static string[] PackageDataFolders = 
	{
		"exported",
		"bb_exported",
		"lax1_exported",
		"lax2_exported",
		"lax3_exported",
		"lax4_exported",
		"laxa_exported",
		"laxb_exported",
		"laxc_exported",
		"laxd_exported",
		"unused_exported",
		"laxe_exported",
		"laxf_exported",
		"laxg_exported",
		"laxh_exported",
		"laxi_exported",
	};

	/// <summary>
	/// just the folders, but as prefix added to assets
	/// </summary>
	public readonly static string[] PackageDataPrefixes =
	{
		string.Empty,
		"bb_",
		"lax1_",
		"lax2_",
		"lax3_",
		"lax4_",
		"laxa_",
		"laxb_",
		"laxc_",
		"laxd_",
		"unused_",
		"laxe_",
		"laxf_",
		"laxg_",
		"laxh_",
		"laxi_",
	};

	/// <summary>
	/// Art asset folder for each package index
	/// </summary>
	public readonly static string[] PackageDataArtAssetFolders =
	{
		"Assets/Art",
		string.Empty,
		"Assets/Art/LAX01",
		"Assets/Art/LAX02",
		"Assets/Art/LAX03",
		"Assets/Art/LAX04",
		"Assets/Art/LAXA",
		"Assets/Art/LAXB",
		"Assets/Art/LAXC",
		"Assets/Art/LAXD",
		"Assets/Art/Unused",
		"Assets/Art/LAXE",
		"Assets/Art/LAXF",
		"Assets/Art/LAXG",
		"Assets/Art/LAXH",
		"Assets/Art/LAXI",
	};

	/// <summary>
	/// Each package data area ties to a path here
	/// used to load package specific items into
	/// </summary>
	public readonly static Dictionary< ProductPackage, string > PackageDataPairs = new Dictionary< ProductPackage, string >
	{
		{ ProductPackage.BaseGame, string.Empty },
		{ ProductPackage.LAX1, "/lax01/" },
		{ ProductPackage.LAX2, "/lax02/" },
		{ ProductPackage.LAX3, "/lax03/" },
		{ ProductPackage.LAX4, "/lax04/" },
		{ ProductPackage.LAXA, "/laxa/" },
		{ ProductPackage.LAXB, "/laxb/" },
		{ ProductPackage.LAXC, "/laxc/" },
		{ ProductPackage.LAXD, "/laxd/" },
		{ ProductPackage.LAXE, "/laxe/" },
		{ ProductPackage.LAXF, "/laxf/" },
		{ ProductPackage.LAXG, "/laxg/" },
		{ ProductPackage.LAXH, "/laxh/" },
		{ ProductPackage.LAXI, "/laxi/" },
		{ ProductPackage.Unused, "/unused/" },
	};

	/// <summary>
	/// Absolute path of the data folder for the given package index
	/// </summary>
	public static string GetAbsolutePackageDataFolder( int packageIndex )
	{
		return FileUtility.CombinePath( Application.dataPath, PackageDataFolders[ packageIndex ] );
	}

	/// <summary>
	/// Based on the product package construct the path to the art assets folder
	/// </summary>
	public static string ArtAssetFolder( ProductPackage package )
	{
		string packageFolder = string.Empty;
		PackageDataPairs.TryGetValue( package, out packageFolder );
		return string.Format( "assets/art/{0}", packageFolder );
	}

	/// <summary>
	/// To avoid referencing StringTableManager before it's ready, protect with an init check.
	/// </summary>
	public static void EnsurePackagesInitialized( )
	{
		if( m_hasInitializedActivePackage == false )
		{
			m_hasInitializedActivePackage = true;
			GameUtilities.RefreshActivePackges( );
		}
	}

	/// <summary>
	/// Version string with the build number
	/// </summary>
	public static string GetVersion()
	{
		return StringUtility.Format("v{0}.{1}", ProductVersion.ToString(), IntUtils.ToStringInvariant(buildnum.BUILD_NUMBER, "0000"));
	}


    /// <summary>
    /// Register the default available packages.
    /// </summary>
    static void SetDefaultAvailablePackages( )
	{
		AddAvailablePackage( ProductPackage.LAXE, "Critical Role Pack", "Everything you need to create Critical Role's Vox Machina adventuring party." );
	}

	/// <summary>
	/// Add an available pack to the list
	/// </summary>
	public static void AddAvailablePackage( ProductPackage package, int titleID, int descriptionID )
	{
		if( GetAvailablePackageData( package ) != null )
			return;

		AvailablePackages.Add( new AvailablePackage( package, titleID, descriptionID ) );
		OnAvailablePackagesChanged.Trigger( );
	}

	/// <summary>
	/// Add an available pack to the list
	/// </summary>
	public static void AddAvailablePackage( ProductPackage package, string title, string description )
	{
		if( GetAvailablePackageData( package ) != null )
			return;
		AvailablePackages.Add( new AvailablePackage( package, title, description ) );
		OnAvailablePackagesChanged.Trigger( );
	}

	/// <summary>
	/// Add an available pack to the list
	/// </summary>
	public static void AddAvailablePackage( PackageModel model )
	{
		if( GetAvailablePackageData( model.Type ) != null )
			return;
		AvailablePackages.Add( new AvailablePackage( model ) );
		OnAvailablePackagesChanged.Trigger( );
	}

	/// <summary>
	/// Given package enum get the related data object
	/// </summary>
	public static AvailablePackage GetAvailablePackageData( ProductPackage package )
	{
		for( int i = 0; i < AvailablePackages.Count; ++i )
		{
			if( AvailablePackages[i].GetPackage() == package )
				return AvailablePackages[i];
		}
		return null;
	}

	/// <summary>
	/// Determines if the user has the specified package.
	/// </summary>
	public static bool HasPackage( ProductPackage package )
	{
		return ( ActivePackage & package ) == package;
	}

	public static bool IsPackageFree(ProductPackage package)
	{
		switch(package) {
		case ProductPackage.LAXA:
		case ProductPackage.LAXB:
		case ProductPackage.LAXC:
		case ProductPackage.LAXD:
		case ProductPackage.LAXE:
		case ProductPackage.LAXF:
			return true;
		default:
			return false;
		}
	}
};
