/*
 * Swings a Bloom effect's intensity between MinBloomIntensity and MaxBloomIntensity along a sine
 * wave.
 */
using UnityEngine;
using System;

namespace Game.UI
{
	public class UIBloomSway : MonoBehaviour 
	{
		public float MaxBloomIntensity;
		public float MinBloomIntensity;
		public float IntensityPeriod;
		
		public UnityStandardAssets.ImageEffects.Bloom bloom;
		
		private float m_thetaIntensity;
		
		void Update () 
		{
			if ( !bloom )
				return;
			
			if (IntensityPeriod >  0) 
			{
				// The phase gains pi per IntensityPeriod seconds, so a full swing takes twice
				// IntensityPeriod; a period of zero or less leaves intensity untouched.
				m_thetaIntensity += (Time.deltaTime / IntensityPeriod) * Mathf.PI;
				if (m_thetaIntensity > 2 * Mathf.PI) 
				{
					m_thetaIntensity -= 2 * Mathf.PI;
				}
				bloom.bloomIntensity = MinBloomIntensity + (float)((MaxBloomIntensity - MinBloomIntensity) * (1 + Math.Sin(m_thetaIntensity))/2);
			}
		}
	}
}
