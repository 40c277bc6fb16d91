/*
 * Holds a version of up to three numbers, where minor and patch may be absent, and orders,
 * equates, hashes, parses and prints it. The ordering operators go through CompareTo, while == and
 * != go through Equals, which needs all three parts, and whether each is present, to match.
 */
using System;

/// <summary>
/// Major.minor.patch version, minor and patch are optional
/// </summary>
public struct ProductVersion : IEquatable< ProductVersion >, IComparable< ProductVersion >
{
	public readonly int MajorVersion;
	public readonly int? MinorVersion;
	public readonly int? PatchVersion;

	public ProductVersion( int major, int? minor, int? patch )
	{
		MajorVersion = major;
		MinorVersion = minor;
		PatchVersion = patch;
	}

	/// <summary>
	/// Compares part by part, a part missing on either side compares as equal
	/// </summary>
	public int CompareTo( ProductVersion other )
	{
		// Major decides first, so 1.9 is below 2.0 regardless of later parts.
		if( MajorVersion != other.MajorVersion )
			return MajorVersion.CompareTo( other.MajorVersion );

		// A minor difference decides only when both sides have a minor, so 2 vs 2.3 gives 0
		// without reaching patch, and 2.1.5 vs 2.3 gives -1.
		if( MinorVersion != other.MinorVersion )
		{
			if( !MinorVersion.HasValue || !other.MinorVersion.HasValue )
				return 0;
			return MinorVersion.Value.CompareTo( other.MinorVersion.Value );
		}

		// Patch works the same way: 1.2 vs 1.2.5 gives 0, and 1.2.4 vs 1.2.5 gives -1.
		if( PatchVersion != other.PatchVersion )
		{
			if( !PatchVersion.HasValue || !other.PatchVersion.HasValue )
				return 0;
			return PatchVersion.Value.CompareTo( other.PatchVersion.Value );
		}

		return 0;
	}

	/// <summary>Reads "major[.minor[.patch]]", the form ToString writes.</summary>
	public static bool TryParse( string text, out ProductVersion version )
	{
		version = default( ProductVersion );
		// Null or empty text gives no parts; otherwise surrounding whitespace is trimmed before
		// splitting on dots.
		string[] parts = string.IsNullOrEmpty( text ) ? new string[0] : text.Trim( ).Split( '.' );
		int[] numbers = new int[parts.Length];
		if( parts.Length == 0 || parts.Length > 3 )
			return false;
		for( int i = 0; i < parts.Length; i++ )
			if( !int.TryParse( parts[i], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out numbers[i] ) )
				return false;
		// Missing parts become null rather than 0, so "4.1" parses with no patch.
		version = new ProductVersion( numbers[0], parts.Length > 1 ? numbers[1] : null, parts.Length > 2 ? numbers[2] : null);
		return true;
	}

	public override string ToString( )
	{
		string result = MajorVersion.ToString( );
		// Patch is written only when minor is present, so a version with minor null and patch set
		// prints as its major alone.
		if( MinorVersion.HasValue )
		{
			result = result + "." + MinorVersion.Value.ToString( );
			if( PatchVersion.HasValue )
			{
				result = result + "." + PatchVersion.Value.ToString( );
			}
		}
		return result;
	}

	public bool Equals( ProductVersion other )
	{
		return other.MajorVersion == MajorVersion
			&& other.MinorVersion == MinorVersion
			&& other.PatchVersion == PatchVersion;
	}

	public override bool Equals( object obj )
	{
		return obj is ProductVersion && Equals( (ProductVersion)obj );
	}

	public override int GetHashCode( )
	{
		// Absent parts hash as 0, so 4.1.1 hashes to 4*23+13+1 = 106.
		return MajorVersion * 23 + MinorVersion.GetValueOrDefault( ) * 13 + PatchVersion.GetValueOrDefault( );
	}

	public static ProductVersion Min( ProductVersion a, ProductVersion b )
	{
		// On a tie, including one caused by a missing part, b is returned, so Min(1, 1.2) gives
		// 1.2.
		return a < b ? a : b;
	}

	public static ProductVersion Max( ProductVersion a, ProductVersion b )
	{
		return a > b ? a : b;
	}

	public static bool operator >( ProductVersion a, ProductVersion b )
	{
		return a.CompareTo( b ) > 0;
	}

	public static bool operator <( ProductVersion a, ProductVersion b )
	{
		return a.CompareTo( b ) < 0;
	}

	public static bool operator >=( ProductVersion a, ProductVersion b )
	{
		return a.CompareTo( b ) >= 0;
	}

	public static bool operator <=( ProductVersion a, ProductVersion b )
	{
		return a.CompareTo( b ) <= 0;
	}

	public static bool operator ==( ProductVersion a, ProductVersion b )
	{
		return a.Equals( b );
	}

	public static bool operator !=( ProductVersion a, ProductVersion b )
	{
		return !a.Equals( b );
	}
}
