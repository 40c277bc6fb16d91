using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Serializable reference to an item and stack size.
    /// </summary>
    [Serializable]
    public class InspectorItem
    {
        [Tooltip("The game data of the item to use.")]
        public ItemGameDataReference Item = new ItemGameDataReference();

        [Tooltip("The number of items in the stack.")]
        public int StackSize = 1;

        /// <summary>
        /// Is the InspectorItem referencing a valid item in the game?
        /// </summary>
        public bool IsEmpty 
        {
            get 
            {
                return DataReference.IsNullOrEmpty(Item) || StackSize == 0;
            }
        }

        #region Debug
        public override string ToString()
        {
            return "{" + StackSize + "x " + GameUtilities.GetDebugName(Item.Data) + "}";
        }
        #endregion
    }
}
