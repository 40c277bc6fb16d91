/*
 * Links a visual state to one material replacement. UpdateReferences looks up
 * MaterialReplacementID and stores MaterialReplacementGameData.Empty when the lookup yields
 * nothing of that type, and InitEmptyComponent starts blank instances from the same Empty value.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class VisualStateMaterial : GameDataStructure
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualStateMaterial()
        {
        }

        #region Parsable Member Variables

        public MaterialReplacementGameData MaterialReplacement { get; private set; }
        public Guid MaterialReplacementID { get; private set; }

        #endregion

        #region Methods

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast turns a result of another type into null, which then also gets the Empty
            // value.
            MaterialReplacement = gameDataManager.GetGameDataObject(MaterialReplacementID) as MaterialReplacementGameData;
            if (MaterialReplacement == null)
            {
                MaterialReplacement = MaterialReplacementGameData.Empty;
            }
        }

        /// <summary>
        /// Initializes the empty member data component.
        /// Typically this directly owns individual variables.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            MaterialReplacement = MaterialReplacementGameData.Empty;
        }

        #endregion
    }
}
