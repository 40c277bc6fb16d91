/*
 * Serializable reference that resolves its ID to a TriggeredImmunityAbilityGameData on first use
 * and caches it. It offers the generic ability, progression-unlockable and triggered-immunity
 * components of that object, and each getter resolves the reference when m_data is null.
 * EnduranceTrigger reads through the triggered-immunity component. The implicit conversion yields
 * Data, which is never null once resolved.
 */
namespace Game.GameData
{
   using System;
   using UnityEngine;

   [Serializable]
   public class TriggeredImmunityAbilityGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TriggeredImmunityAbilityGameData m_data;
      public TriggeredImmunityAbilityGameData Data
      {
         get
         {
            if (m_data != null)
               return m_data;

            AssignReference();
            return m_data;
         }
      }

      /// <summary>
      /// The reference passed in must not be null, since Data is read from it directly.
      /// </summary>
      public static implicit operator TriggeredImmunityAbilityGameData(TriggeredImmunityAbilityGameDataReference reference)
      {
         return reference.Data;
      }

      public override void AssignReference()
      {
         base.AssignReference();
         m_data = ResourceManager.GetGameDataObject(ID) as TriggeredImmunityAbilityGameData;

         
         // Null here means the ID was not found or named a different data type. Empty replaces it,
         // and in play mode the ID is cleared to Guid.Empty.
         if (m_data == null)
         {
            m_data = TriggeredImmunityAbilityGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public GenericAbilityComponent GenericAbilityComponent
      {
         get
         {
            if (m_data != null)
               return m_data.GenericAbilityComponent;


            AssignReference();
            return m_data.GenericAbilityComponent;
         }
      }

      public TriggeredImmunityAbilityComponent TriggeredImmunityAbilityComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TriggeredImmunityAbilityComponent;


            AssignReference();
            return m_data.TriggeredImmunityAbilityComponent;
         }
      }

      public ProgressionUnlockableComponent ProgressionUnlockableComponent
      {
         get
         {
            if (m_data != null)
               return m_data.ProgressionUnlockableComponent;


            AssignReference();
            return m_data.ProgressionUnlockableComponent;
         }
      }

      public float EnduranceTrigger
      {
         get
         {
            return this.TriggeredImmunityAbilityComponent.EnduranceTrigger;
         }
      }

      

      /// <summary>
      /// Equal to TriggeredImmunityAbilityGameData.DataTypeID.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("e6dae364-fd25-4b11-a6bd-15110a458c02"), 
};
   }
}
