/*
 * Serializable reference that resolves a stored ID to a TopicGameData on first access and caches
 * it in m_data. TopicComponent checks m_data itself and resolves when it is null. Value,
 * DisplayName, the icons and the description members all read through TopicComponent, so any of
 * them triggers the lookup. The resolved object is never null, because a failed lookup is replaced
 * by TopicGameData.Empty.
 */
namespace Game.GameData
{
    using System;
    using UnityEngine;

    [Serializable]
    public class TopicGameDataReference : Onyx.GameDataReference
    {

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        /// <summary>
        /// Serves the base class through Data, so it also resolves lazily.
        /// </summary>
        protected override Onyx.GameDataObject GetGameDataObject()
        {
            return this.Data;
        }


        private TopicGameData m_data;
        public TopicGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as TopicGameData;


            // Reached when the ID is unknown or names an object of another type, as the as cast
            // returns null for both. The ID is cleared to Guid.Empty only while the application is
            // playing.
            if (m_data == null)
            {
                m_data = TopicGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public TopicComponent TopicComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.TopicComponent;


                AssignReference();
                return m_data.TopicComponent;
            }
        }

        /// <summary>
        /// Like all members below, this reads through TopicComponent rather than Data, with the
        /// same effect: an unresolved reference is resolved first.
        /// </summary>
        public int Value
        {
            get
            {
                return TopicComponent.Value;
            }
        }

    public int DisplayName
    {
      get
      {
        return this.TopicComponent.DisplayName;
      }
    }

    public string GetDisplayName()
    {
      return this.TopicComponent.GetDisplayName();
    }

    public string GetDisplayName(Gender gender)
    {
      return this.TopicComponent.GetDisplayName(gender);
    }

        public string Icon
        {
            get
            {
                return TopicComponent.Icon;
            }
        }

        public string CircularIcon
        {
            get
            {
                return TopicComponent.CircularIcon;
            }
        }

        public int NegativeDescription
        {
            get
            {
                return TopicComponent.NegativeDescription;
            }
        }

        public string GetNegativeDescription()
        {
            return TopicComponent.GetNegativeDescription();
        }

        public string GetNegativeDescription(Gender gender)
        {
            return TopicComponent.GetNegativeDescription(gender);
        }


        public int PositiveDescription
        {
            get
            {
                return TopicComponent.PositiveDescription;
            }
        }

        public string GetPositiveDescription()
        {
            return TopicComponent.GetPositiveDescription();
        }

        public string GetPositiveDescription(Gender gender)
        {
            return TopicComponent.GetPositiveDescription(gender);
        }



        /// <summary>
        /// Holds a single entry equal to TopicGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[]   {
      new Guid("56878498-81a5-4140-86b6-01cfd09041f1"), 
};
    }
}
