/*
 * At start, pushes Factor into every material of the particle renderer as the _InvFade fade amount
 * and switches the SOFTZ keyword to match.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class SoftParticleController : MonoBehaviour {
	[Range(0,100)]
	public float Factor = 1.0f;
	void Start () {
		var renderer = GetComponent<ParticleSystemRenderer>();
		if( renderer == null ) return;
		foreach( var m in renderer.materials ) {
			if( m == null ) continue;
			if( m.HasProperty("_InvFade") ) {
				m.SetFloat("_InvFade", this.Factor);
			}
			// A Factor of zero turns soft fading off through the keyword, whatever _InvFade holds.
			if( this.Factor > 0 )
				m.EnableKeyword("SOFTZ");
			else
				m.DisableKeyword("SOFTZ");

			if( m.HasProperty("_DisableSoftParticle") ) {
				m.DisableKeyword("DISABLE_SOFT_PARTICLE");
			}
		}
	}
}
