using System;
using Game.GameData;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// This type is meant to be like a Boolean, but in which the UI can selectively dictate either.
    /// It is the equivalent of a nullable (?) Instance Type.
    /// </summary>
    public struct GameDataOrInstance<InstanceType, GameDataType> where InstanceType : class, IGameDataInstance where GameDataType : Onyx.GameDataObject
    {
        /// <summary> The game data. </summary>
        private GameDataType m_gameData;

        /// <summary>
        /// Instantiates a new instance of this structure.
        /// </summary>
        /// 
        /// <param name="instance"> The instance. </param>
        public GameDataOrInstance(InstanceType instance)
        {
            this.Instance = instance;
            this.m_gameData = null;
        }

        /// <summary>
        /// Instantiates a new instance of this structure.
        /// </summary>
        /// 
        /// <param name="gameData"> Information describing the game. </param>
        public GameDataOrInstance(GameDataType gameData)
        {
            this.Instance = null;
            this.m_gameData = gameData;
        }

        /// <summary>
        /// Instantiates a new instance of this structure.
        /// </summary>
        /// 
        /// <param name="instance">  The instance. </param>
        /// <param name="gameData">  Information describing the game. </param>
        public GameDataOrInstance(InstanceType instance, GameDataType gameData)
        {
            this.Instance = instance;
            this.m_gameData = gameData;
        }

        public InstanceType Instance
        {
            get;
            private set;
        }

        public GameDataType GameData
        {
            get
            {
                if (this.Instance != null)
                {
                    return (GameDataType)this.Instance.GetGameData();
                }
                else
                {
                    return this.m_gameData;
                }
            }
        }

        /// <summary>
        /// Implicit conversion operator for this struct, used to coerce implicit conversions with the UI.
        /// If you want to use both sides of this structure, you need to use a standard constructor.
        /// </summary>
        /// 
        /// <param name="instance"> The instance. </param>
        /// 
        /// <returns> The result of the operation. </returns>
        public static implicit operator GameDataOrInstance<InstanceType, GameDataType>(InstanceType instance)
        {
            return new GameDataOrInstance<InstanceType, GameDataType>(instance);
        }

        /// <summary>
        /// Implicit conversion operator for this struct, used to coerce implicit conversions with the UI.
        /// If you want to use both sides of this structure, you need to use a standard constructor.
        /// </summary>
        /// 
        /// <param name="gameData"> Information describing the game. </param>
        /// 
        /// <returns> The result of the operation. </returns>
        public static implicit operator GameDataOrInstance<InstanceType, GameDataType>(GameDataType gameData)
        {
            return new GameDataOrInstance<InstanceType, GameDataType>(gameData);
        }

        /// <summary> Provides the better known public empty declaration (to distinguish this result from null). </summary>
        public static GameDataOrInstance<InstanceType, GameDataType> Empty = new GameDataOrInstance<InstanceType, GameDataType>(null, null);
    }
}
