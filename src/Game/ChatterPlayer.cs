namespace Game
{
    /// <summary>
    /// This node class represents the flow chart of <see cref="Chatter"/> data object.
    /// <para> <see cref="FlowChartPlayer"/> class is used as underlying resource to play the running of this flow chart. </para> 
    /// </summary>
    public class ChatterPlayer : FlowChartPlayer
    {

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ChatterPlayer"/> class
        /// from the specified chatter data object.
        /// </summary>
        /// <param name="chatter">The chatter data object.</param>
        /// <param name="chatterEventType">The ChatterEventType enumeration constant of the event that triggered the chatter.</param>
        /// <param name="ownerObject">The game object that owns the chatter.</param>
        public ChatterPlayer(Chatter chatter, GameData.ChatterEventType chatterEventType, UnityEngine.GameObject ownerObject) : base(chatter, CooldownGroupType.GLOBAL, ownerObject)
        {
            this.ChatterEventType = chatterEventType;
            this.CooldownGroup = 0;
            this.OwnerInstanceID = 0;
            this.Priority = 0;
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Gets or sets the cooldown group of the chatter.
        /// </summary>
        public int CooldownGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the instance ID of the owning game object.
        /// </summary>
        public int OwnerInstanceID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ChatterEventType enumeration constant.
        /// </summary>
        public GameData.ChatterEventType ChatterEventType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the priority of the chatter.
        /// </summary>
        public float Priority
        {
            get;
            set;
        }
        #endregion Public Properties
    }
}
