/*
 * Draws a flat ring of radius 0.5 in the local XZ plane on the required LineRenderer, plus child
 * line renderers that radiate outward as tapering spokes. Start builds every renderer and collects
 * it in one list. SetSharedMaterial then recolours the whole list at once. Set hooks that method
 * to the owner's Faction event. SetSharedMaterial finds nothing to update if it runs before Start
 * has filled the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;

namespace Game {

[RequireComponent(typeof(LineRenderer))]
public class TargetCircle : MonoBehaviour {

	/// <summary>
	/// Holds the ring first, then each spoke made in Start; SetSharedMaterial walks all of them.
	/// </summary>
	private List< LineRenderer > renderers = new List< LineRenderer >();
	
	void Start () {
		var circle = GetComponent< LineRenderer >();
		renderers.Add( circle );
		
		var positionCount = 40;
		circle.positionCount = positionCount;
		circle.endWidth = circle.startWidth = 0.015f;
		
		// Step is a full turn over 39 gaps. Indices 0 to 38 cover angles 0 up to 38/39 of a turn.
		// Index 39 is set below to (0.5, 0, 0), the same point as angle 0, so the ring closes.
		var rad = 6.2831855f / ( positionCount - 1 );
		for ( var i = 0; i < positionCount-1; i++ ) {
			var a = rad * i;
			circle.SetPosition( i, new Vector3(Mathf.Cos( a ) * 0.5f, 0f, Mathf.Sin( a ) * 0.5f) );
		}
		circle.SetPosition( positionCount - 1, new Vector3( 0.5f, 0.0f, 0f) );

		// Steps a quarter turn at a time from +X, so spokes point along +X, +Z, -X and -Z, each
		// 0.8 long.
		for ( var j = 0f; j < Mathf.PI*2f; j += Mathf.PI * 0.5f ) {
			var obj = ResourceManager.CreateEmptyGameObject( "LineCross" );
			obj.transform.parent = transform;
			obj.transform.localScale = new Vector3( 1, 1, 1 );
			obj.transform.localPosition = Vector3.zero;
			obj.layer = gameObject.layer;
			
			var lr = ResourceManager.AddComponent< LineRenderer >( obj );
			lr.positionCount = 2;
			lr.startWidth = 0.04f;
			// Width tapers from 0.04 at the centre to 0 at the tip.
			lr.endWidth = 0f;
			lr.SetPosition( 0, Vector3.zero );
			lr.SetPosition( 1, new Vector3( Mathf.Cos( j ) * 0.8f, 0.0f, Mathf.Sin( j ) * 0.8f ) );
			lr.material = circle.material;
			MaterialCache.Invalidate( lr );
			lr.useWorldSpace = false;
			lr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			lr.receiveShadows = false;
			renderers.Add( lr );
		}
	}
	
	/// <summary>
	/// Without a Faction component on the owner, nothing is subscribed.
	/// </summary>
	public void Set( Component owner ) {
		var faction = owner.GetComponent< Faction >();
		if ( faction ) {
			faction.OnSelectionCircleMaterialChanged += SetSharedMaterial;
		}
	}

	/// <summary>
	/// A null material is ignored. Otherwise every collected renderer gets the same shared material
	/// and its cache entry is invalidated.
	/// </summary>
	public void SetSharedMaterial( Material mat ) {
		if ( mat != null ) {
			for ( var i = renderers.Count - 1; i >= 0; i-- ) {
				renderers[ i ].sharedMaterial = mat;
				MaterialCache.Invalidate( renderers[ i ] );
			}
		}
	}
}
} // @Game
