/*
 * Attack visual-effect trigger points with spaced labels, OnStart first at zero.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AttackVisualEffectEvent
	{
		/// <summary>
		/// There is no None member, so a default-initialised field reads OnStart rather than an
		/// empty value.
		/// </summary>
		[Description("On Start")]
		OnStart,
		[Description("On Launch")]
		OnLaunch,
		[Description("On Disengage")]
		OnDisengage,
		[Description("On Impact Pre Delay")]
		OnImpactPreDelay,
		[Description("On Impact")]
		OnImpact,
		[Description("On Hit")]
		OnHit,
		[Description("On Miss")]
		OnMiss,
		[Description("On Anim Event")]
		OnAnimEvent
	}
}
