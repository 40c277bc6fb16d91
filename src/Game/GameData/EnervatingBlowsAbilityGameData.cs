/*
 * Defines the data for the enervating blows ability on top of the generic ability data. It exposes
 * the defense type read from its own component and reports the general stat-block target.
 * AssignComponentLinks must run before EnervatingBlowsDefense is read, because that property goes
 * straight through the component it sets.
 */
using UnityEngine;

using Onyx;

namespace Game.GameData
{
	public class EnervatingBlowsAbilityGameData : GenericAbilityGameData
    {
        #region Constants
        public const string DataTypeID    = "3c46bb8a-6ecc-4ce3-8c11-f35472c53764"; /* Enervating_Blows_Ability */
    	public const string BundleName = "abilities";
        #endregion
    
        #region Variables
        private static EnervatingBlowsAbilityGameData s_empty;
		#endregion

		#region Constructors

		public EnervatingBlowsAbilityGameData(): base()
		{ 
		}
		#endregion
    
		#region Properties

		public static EnervatingBlowsAbilityGameData Empty 
        { 
		    get 
            {
			    // Built on first read and reused afterwards; the shared instance is set up through
			    // InitEmptyGameDataObject rather than from loaded data.
			    if ( s_empty == null )
			    {
				    s_empty = new EnervatingBlowsAbilityGameData();
				    s_empty.InitEmptyGameDataObject();
			    }
			    return s_empty; 
		    } 
	    }

        public EnervatingBlowsAbilityComponent EnervatingBlowsAbilityComponent
        {
            get;
            private set;
        }
        
        public DefenseType EnervatingBlowsDefense
        {
            get { return EnervatingBlowsAbilityComponent.EnervatingBlowsDefense; }
        }
        #endregion

        #region Methods

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            EnervatingBlowsAbilityComponent = GetComponent( typeof( EnervatingBlowsAbilityComponent ) ) as EnervatingBlowsAbilityComponent;

            // A missing component is replaced with the component's shared empty instance, so
            // EnervatingBlowsDefense reads a placeholder instead of dereferencing null.
            if (EnervatingBlowsAbilityComponent == null)
            {
                EnervatingBlowsAbilityComponent = Game.GameData.EnervatingBlowsAbilityComponent.Empty;
            }
        }
        
        public override FormattableTarget GetAbilityTarget()
        {
            return StatBlockUtils.GENERAL_TARGET;
        }
        #endregion
	}
}
