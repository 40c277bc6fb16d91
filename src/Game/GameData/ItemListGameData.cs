/*
 * Defines game data holding a list of item definitions, read through its ItemListComponent,
 * together with a serializable reference that resolves it by Guid. AssignComponentLinks must run
 * before Items is read; it links the component or falls back to ItemListComponent.Empty.
 * ItemListGameDataReference resolves lazily through ResourceManager on first use, caches the
 * result, and substitutes the shared ItemListGameData.Empty when the lookup fails, clearing its ID
 * during play.
 */
using Onyx;
using System.Collections.Generic;
using System;
using UnityEngine;
using Game.GameData;

namespace Game.GameData
{
    public class ItemListGameData : GameDataObject
    {
        static private ItemListGameData s_empty = null;
        public const string DataTypeID = "81c11ebf-94de-4de9-b625-984d3d04b295";
        public const string BundleName = "items";
        
        public ItemListGameData()
        {
        }
        
        // Only to be used if data reference is null.
        public static ItemListGameData Empty
        {
            get
            {
                // Created once on first access and then shared by every reference whose lookup
                // fails.
                if(s_empty == null)
                {
                    s_empty = new ItemListGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return	s_empty;
            }
        }
        
        public ItemListComponent ItemListComponent { get; private set; }
                                public List<Game.GameData.ItemGameData> Items
        {
            get
            {
                return ItemListComponent.Items;
            }
        }
        
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks ();
                        ItemListComponent = GetComponent(typeof(ItemListComponent)) as ItemListComponent;

            // Falling back to the empty component keeps Items from dereferencing null when the
            // data has no ItemListComponent.
            if (ItemListComponent == null) 
            {
                ItemListComponent = Game.GameData.ItemListComponent.Empty;
            }
        }
    }
    
    [Serializable]
    public class ItemListGameDataReference : GameDataReference
    {
        public ItemListGameDataReference() 
        {
        }
        
        /// <summary>
        /// Only ItemListGameData's own type ID is accepted here, unlike the six accepted by the
        /// item reference.
        /// </summary>
        private static Guid[] s_dataTypeIDs = { new Guid(Game.GameData.ItemListGameData.DataTypeID) };
        /// <summary>
        /// This is overridden from GameDataReference.
        /// </summary>
        public override Guid[] GetDataTypes() 
        {
            return s_dataTypeIDs;
        }
        
        // If we don't point to anything, we point to the empty object.
        ItemListGameData m_data;

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        
        /// <summary>
        /// The first read calls AssignReference, which always sets m_data, so the result is never
        /// null and later reads use the cache.
        /// </summary>
        public ItemListGameData Data 
        {
            get 
            { 
                if (m_data != null)
                {
                    return m_data; 
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as ItemListGameData;
            if(m_data == null)
            {
                m_data = ItemListGameData.Empty;
                // During play an unresolved ID is reset to Guid.Empty; outside play mode it is
                // kept.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }
        
        public ItemListComponent ItemListComponent 
        {
            get 
            { 
                if (m_data != null)
                {
                    return m_data.ItemListComponent; 
                }
                else
                {
                    AssignReference();
                    return m_data.ItemListComponent;
                }
            }
        }
        
                        public List<Game.GameData.ItemGameData> Items
        {
            get
            {
                return this.ItemListComponent.Items;
            }
        }
    }
}
