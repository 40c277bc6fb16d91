using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;
using Game;

public class GaussianBlur {

    static Vector4[]                    s_emptyVector4Array             = new Vector4[0];
    static Dictionary<int, float[]>     s_preallocatedFloatArrays       = new Dictionary<int, float[]>();
    static Dictionary<int, Vector4[]>   s_preallocatedVectorArrays      = new Dictionary<int, Vector4[]>();

    public const int KernelMaxTaps = 32;

	public static Vector4[] GetUniforms(int kernelSize, bool useFiltering = true) {

		if ( kernelSize < 3 ) {

			Debug.LogError( "kernelSize must by >= 3" );

			return s_emptyVector4Array;
		}

		if ( kernelSize % 2 != 1 ) {

			Debug.LogError( "kernelSize must be odd" );

			return s_emptyVector4Array;
		}

		float kernelSigma = (kernelSize - 1.0f) / 6.0f;
		int floatCount = kernelSize / 2 + 1;

		// Fetch array

		float[] weights = null;

        if (! s_preallocatedFloatArrays.TryGetValue(floatCount, out weights)) {

			weights = new float[floatCount];
			s_preallocatedFloatArrays.Add(floatCount, weights);
			
		}

		// Build the GaussWeights array

		weights[ 0 ] = Onyx.Math.GaussianDistribution( 0, 0, kernelSigma );

		var error = weights[ 0 ];

		for ( var i = 1; i < weights.Length; ++i ) {

			weights[ i ] = Onyx.Math.GaussianDistribution(i, 0, kernelSigma );

			error += ( weights[ i ] * 2.0f );
		}

		weights[ 0 ] += 1.0f - error;

		return GetUniforms(kernelSize, weights, useFiltering);
	}

	static Vector4[] GetUniforms(int kernelSize, float[] weights, bool useFiltering) {

		if ( useFiltering ) {

			// Build a list of each pixel and its weight, then pack them.

			// The widest accepted kernel, KernelMaxTaps * 4 - 1, has one weight more than the taps
			// can hold; only there is the outermost weight left out.
			int taps = Mathf.Min( 1 + ( ( kernelSize - 1 ) / 2 + 1 ) / 2, KernelMaxTaps );

			if ( kernelSize > KernelMaxTaps * 4 - 1 ) {

				Debug.LogError( "taps must be <= " + KernelMaxTaps );

				return s_emptyVector4Array;
			}

			// Fetch array

			Vector4[] vectors = null;

            if (! s_preallocatedVectorArrays.TryGetValue(taps, out vectors)) {

				vectors = new Vector4[taps];
				s_preallocatedVectorArrays.Add(taps, vectors);
				
			}
			
			// Build list

			vectors[ 0 ].x = 0f;
			vectors[ 0 ].y = weights[ 0 ];

			for ( var i = 1; i < taps; ++i )  {

				// If you have positive and negative offsets, you can remove much of the redundancy
				// of a Gaussian blur.  I've seen at least one library (incorrectly) implement
				// a kernel < 3 * sigma as if it were > 3 * sigma.  Removing redundancy can make
				// a small kernel picture-perfect at a fraction of the bandwidth!

				float w2 = ( i * 2 < weights.Length ) ? weights[ i * 2 ] : 0f;
				vectors[ i ].y = weights[ i * 2 - 1 ] + w2;
				vectors[ i ].x = ( ( i * 2 - 1 ) * (float) weights[ i * 2 - 1 ] + ( i * 2 ) * w2 ) / vectors[ i ].y;
			}

			return vectors;
		}
		else {
		
			int taps = 1 + ( kernelSize - 1 ) / 2;

			if ( taps > KernelMaxTaps ) {

				Debug.LogError( "taps must be <= " + KernelMaxTaps );

				return s_emptyVector4Array;
			}
			
			// Fetch array

			Vector4[] vectors = null;

            if (! s_preallocatedVectorArrays.TryGetValue(taps, out vectors)) {

				vectors = new Vector4[taps];
				s_preallocatedVectorArrays.Add(taps, vectors);

			}
			
			// Build list

			for ( var i = 0; i < taps; ++i ) {

				vectors[ i ].x = i;
				vectors[ i ].y = weights[ i ];

			}

			return vectors;
		}
	}

}
