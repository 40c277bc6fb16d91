/*
 * Lists events an object can react to, with None (0) meaning no event. The rest are numbered 1 to
 * 10 in declared order, and each has Description display text.
 */
namespace Game.GameData
{
    public enum OVSEvent
    {
        None = 0,

        /// <summary>
        /// The members after None take implicit values, so appending at the end keeps existing
        /// numbers, while inserting shifts every later one.
        /// </summary>
        [System.ComponentModel.Description("On Damaged")]
        OnDamaged,
        
        [System.ComponentModel.Description("On Destroyed")]
        OnDestroyed,
        
        [System.ComponentModel.Description("On Activate")]
        OnActivate,
        
        [System.ComponentModel.Description("On Deactivate")]
        OnDeactivate,
        
        [System.ComponentModel.Description("On Emerge")]
        OnEmerge,
        
        [System.ComponentModel.Description("On Trap Triggered")]
        OnTrapTriggered,
        
        [System.ComponentModel.Description("On Trap Disarmed")]
        OnTrapDisarmed,
        
        [System.ComponentModel.Description("On Dawn")]
        OnDawn,
        
        [System.ComponentModel.Description("On Dusk")]
        OnDusk,
        
        [System.ComponentModel.Description("On Use")]
        OnUse,
    }
}
