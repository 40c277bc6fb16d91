/*
 * Exception for game data that could not be found, holding the Guid that was looked up and, when
 * the two-argument constructor is used, the expected data type.
 */
using System;

namespace Game
{
    public class GameDataNotFoundException : Exception
    {
        public readonly System.Guid GameDataGuid;
        private System.Type GameDataType;

        public GameDataNotFoundException(System.Guid guid)
        {
            this.GameDataGuid = guid;
        }

        public GameDataNotFoundException(System.Guid guid, System.Type component)
            : this(guid)
        {
            this.GameDataType = component;
        }

        public override string Message
        {
            get
            {
                // When a type was supplied its Name is added to the message; otherwise the message
                // gives only the Guid.
                if (this.GameDataType != null)
                {
                    return "Game Data of type '" + this.GameDataType.Name + "' not found for '" + this.GameDataGuid.ToString() + "'.";
                }
                else
                {
                    return "Game Data not found for '" + this.GameDataGuid.ToString() + "'.";
                }
            }
        }
    }
}
