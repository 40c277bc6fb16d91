/*
 * Animation event kinds, each with a spaced Description label; None is 0 and the trailing Count is
 * 39, the number of members before it. Values follow declaration order, so new kinds belong just
 * above Count.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AnimationEventFunctions
	{
		None,
		[Description("Anim Event Hit")]
		AnimEventHit,
		[Description("Anim Event Footstep")]
		AnimEventFootstep,
		[Description("Anim Event Audio")]
		AnimEventAudio,
		[Description("Anim Event Jostle")]
		AnimEventJostle,
		[Description("Anim Event Hit React")]
		AnimEventHitReact,
		[Description("Anim Event Cancel Start")]
		AnimEventCancelStart,
		[Description("Anim Event Cancel End")]
		AnimEventCancelEnd,
		/// <summary>
		/// TargetableToggle is 8, while the separate TargetableOn and TargetableOff come last at 37
		/// and 38; inserting a member earlier would shift all of these numbers.
		/// </summary>
		[Description("Anim Event Targetable Toggle")]
		AnimEventTargetableToggle,
		[Description("Anim Event Play FX")]
		AnimEventPlayFX,
		/// <summary>
		/// ShowSlot (10) and HideSlot (11) form a pair, as do Sheathe and Unsheathe (12, 13),
		/// GoVisible and GoInvisible (17, 18), and AttachTarget and DetachTarget (19, 20).
		/// </summary>
		[Description("Anim Event Show Slot")]
		AnimEventShowSlot,
		[Description("Anim Event Hide Slot")]
		AnimEventHideSlot,
		[Description("Anim Event Sheathe")]
		AnimEventSheathe,
		[Description("Anim Event Unsheathe")]
		AnimEventUnsheathe,
		[Description("Anim Event Screen Shake")]
		AnimEventScreenShake,
		[Description("Anim Event Incoming Attack")]
		AnimEventIncomingAttack,
		[Description("Anim Event Exit Controller")]
		AnimEventExitController,
		[Description("Anim Event Go Visible")]
		AnimEventGoVisible,
		[Description("Anim Event Go Invisible")]
		AnimEventGoInvisible,
		[Description("Anim Event Attach Target")]
		AnimEventAttachTarget,
		[Description("Anim Event Detach Target")]
		AnimEventDetachTarget,
		/// <summary>
		/// VFX and ClearVFX (21, 22), PropVFX and ClearPropVFX (26, 27), and OVSVFX and ClearOVSVFX
		/// (33, 34) are three distinct set-and-clear pairs, each with its own label.
		/// </summary>
		[Description("Anim Event VFX")]
		AnimEventVFX,
		[Description("Anim Event Clear VFX")]
		AnimEventClearVFX,
		[Description("Anim Event Parry")]
		AnimEventParry,
		[Description("Anim Event Toggle Occlusion")]
		AnimEventToggleOcclusion,
		[Description("Anim Event Equip Props")]
		AnimEventEquipProps,
		[Description("Anim Event Prop VFX")]
		AnimEventPropVFX,
		[Description("Anim Event Clear Prop VFX")]
		AnimEventClearPropVFX,
		[Description("Anim Event Global Script")]
		AnimEventGlobalScript,
		[Description("Anim Event Trigger Script")]
		AnimEventTriggerScript,
		[Description("Anim Event Jump Start")]
		AnimEventJumpStart,
		[Description("Anim Event Override Teleport")]
		AnimEventOverrideTeleport,
		[Description("Anim Event Grapple Hit")]
		AnimEventGrappleHit,
		[Description("Anim Event OVS VFX")]
		AnimEventOVSVFX,
		[Description("Anim Event Clear OVS VFX")]
		AnimEventClearOVSVFX,
		[Description("Anim Event Toggle Mesh")]
		AnimEventToggleMesh,
		[Description("Anim Event OVS Animation Complete")]
		AnimEventOVSAnimationComplete,
		[Description("Anim Event Targetable On")]
		AnimEventTargetableOn,
		[Description("Anim Event Targetable Off")]
		AnimEventTargetableOff,
		/// <summary>
		/// Count must stay last so that it keeps equalling the number of real kinds.
		/// </summary>
		Count
	}
}
