/*
 * Serializable reference that resolves its ID to a TopicWeightGameData on first read and caches
 * it. Value goes through TopicWeightComponent, which resolves the same way. A failed lookup leaves
 * TopicWeightGameData.Empty in m_data, so reads never hit null.
 */
namespace Game.GameData
{
   using System;
   using UnityEngine;

   [Serializable]
   public class TopicWeightGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TopicWeightGameData m_data;
      public TopicWeightGameData Data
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
         m_data = ResourceManager.GetGameDataObject(ID) as TopicWeightGameData;

         
         // Reached for an unknown ID or an object of the wrong type. In play mode the ID is also
         // cleared to Guid.Empty; in the editor it stays.
         if (m_data == null)
         {
            m_data = TopicWeightGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public TopicWeightComponent TopicWeightComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TopicWeightComponent;


            AssignReference();
            return m_data.TopicWeightComponent;
         }
      }

      public int Value
      {
         get
         {
            return this.TopicWeightComponent.Value;
         }
      }

      

      /// <summary>
      /// Holds one entry, equal to TopicWeightGameData.DataTypeID.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("570b2b3c-c44a-427c-832f-4ee47551ec0f"), 
};
   }
}
