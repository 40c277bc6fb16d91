/*
 * Integer 2D vector value type with component-wise addition, multiplication and shifts, equality
 * and hashing, min and max, and implicit conversions to and from Unity's Vector2. Because it is a
 * struct, assignments and arguments copy it.
 */
using System;
using UnityEngine;

public struct Vector2i
{
	public int x;       ///< Common vector component
	public int y;       ///< Common vector component

	/// <summary>
	/// Creates new vector ( x_, y_ )
	/// </summary>
	/// <param name="x_">Initial x component value</param>
	/// <param name="y_">Initial and y component value</param>
	public Vector2i( int x_, int y_ )
	{
		x = x_;
		y = y_;
	}

	/// <summary>
	/// Creates new vector ( v.x, v.y )
	/// </summary>
	/// <param name="v">Vector to take component values from</param>
	public Vector2i( Vector2i v )
	{
		x = v.x;
		y = v.y;
	}

	/// <summary>
	/// Indexed vector component access
	/// </summary>
	/// <param name="index">Zero based component index (0==x, 1==y)</param>
	public int this[ int index ]
	{
		get 
		{
			switch( index )
			{
				case 0: return x;
				case 1: return y;
				// Indices other than 0 and 1 read as 0 instead of throwing, and the setter below
				// ignores them.
				default: return 0;
			}
		}

		set
		{ 
			switch( index )
			{
				case 0: x=value; break;
				case 1: y=value; break;
			}
		}
	}

	/// <summary>
	/// Vector term-by-term addition
	/// </summary>
	public static Vector2i operator + ( Vector2i l, Vector2i r ) { return new Vector2i( l.x+r.x, l.y+r.y ); } 
	/// <summary>
	/// The scalar forms apply the int to both components, so (1,2) + 3 is (4,5).
	/// </summary>
	public static Vector2i operator + ( Vector2i l, int r ) { return new Vector2i( l.x+r, l.y+r ); } 
	public static Vector2i operator + ( int l, Vector2i r ) { return new Vector2i( l+r.x, l+r.y ); } 

	/// <summary>
	/// Vector term-by-term multiplication
	/// </summary>
	public static Vector2i operator * ( Vector2i l, Vector2i r ) { return new Vector2i( l.x*r.x, l.y*r.y ); } 
	/// <summary>
	/// Products, like the sums above, wrap on int overflow in an unchecked context.
	/// </summary>
	public static Vector2i operator * ( Vector2i l, int r ) { return new Vector2i( l.x*r, l.y*r ); } 
	public static Vector2i operator * ( int l, Vector2i r ) { return new Vector2i( l*r.x, l*r.y ); } 

	/// <summary>
	/// Vector term-by-term equality test
	/// </summary>
	public static bool operator == ( Vector2i l, Vector2i r ) { return l.x == r.x && l.y == r.y; }
	
	/// <summary>
	/// Vector term-by-term inequality test
	/// </summary>
	public static bool operator != ( Vector2i l, Vector2i r ) { return l.x != r.x || l.y != r.y; }


	/// <summary>
	/// Shifts act per component. On negatives, &gt;&gt; rounds toward negative infinity, so (-3,5)
	/// &gt;&gt; 1 is (-2,2).
	/// </summary>
	public static Vector2i operator >> ( Vector2i v, int s ) { return new Vector2i( v.x >> s, v.y >> s ); }
	public static Vector2i operator << ( Vector2i v, int s ) { return new Vector2i( v.x << s, v.y << s ); }

	/// <summary>
	/// Float-to-int casts truncate toward zero, so (1.7,-1.7) becomes (1,-1). The reverse
	/// conversion is exact for magnitudes up to 2^24.
	/// </summary>
	public static implicit operator Vector2i( Vector2 v ) { return new Vector2i( (int)v.x, (int)v.y ); }
	public static implicit operator Vector2( Vector2i v ) { return new Vector2(v.x, v.y); } 

	/// <summary>
	/// Returns a vector containing the lower of each term
	/// </summary>
	/// <param name="l">Left-side vector</param>
	/// <param name="r">Right-side vector</param>
	/// <returns>Term-by-term min in result</returns>
	public static Vector2i Min( Vector2i l, Vector2i r ) { return new Vector2i( Math.Min(l.x, r.x), Math.Min(l.y, r.y) ); }

	/// <summary>
	/// Returns a vector containing the greater of each term
	/// </summary>
	/// <param name="l">Left-side vector</param>
	/// <param name="r">Right-side vector</param>
	/// <returns>Term-by-term max in result</returns>
	public static Vector2i Max( Vector2i l, Vector2i r ) { return new Vector2i( Math.Max(l.x,r.x), Math.Max(l.y,r.y)); }

	/// <summary>
	/// This matches ==: only a boxed Vector2i with equal components compares equal, and any other
	/// object gives false.
	/// </summary>
	public override bool Equals( object obj ) 
	{
		if( obj is Vector2i )
		{
			var l = (Vector2i)obj;
			return l.x == x && l.y == y;
		}

		return false;
	}

	/// <summary>
	/// Combines the components as x + 13y, so (2,3) hashes to 41, and equal vectors always hash
	/// alike.
	/// </summary>
	public override int GetHashCode() { return x + 13 * y; }

	/// <summary>
	/// These are readonly static fields, so code cannot assign their components directly.
	/// </summary>
	public static readonly Vector2i zero = new Vector2i( 0, 0 );
	public static readonly Vector2i one = new Vector2i( 1, 1 );
	public static readonly Vector2i up = new Vector2i( 0, 1 );
	public static readonly Vector2i down = new Vector2i( 0, -1 );
	public static readonly Vector2i left = new Vector2i( -1, 0 );
	public static readonly Vector2i right = new Vector2i( 1, 0 );
}
