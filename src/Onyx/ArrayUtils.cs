/*
 * Small array helpers: a length that treats null as zero, an index bounds test and clamp, and a
 * resize extension that returns the resized array instead of taking a ref.
 */
using System;
using UnityEngine;

namespace Onyx
{
	public static class ArrayUtils {
		public static int NullSafeLength( this Array array )
		{
			if ( array == null ) {
				return 0;
			} else {
				return array.Length;
			}
		}

		public static bool IsInBounds( Array array, int index )
		{
			return ( index >= 0 && index < array.Length );
		}

		public static int ClampInBounds( Array array, int index )
		{
			return Mathf.Clamp( index, 0, array.Length - 1 );
		}

		public static T[] ResizeNoRef<T>( this T[] array, int newSize )
		{
			Array.Resize( ref array, newSize );
			return array;
		}
	}
}
