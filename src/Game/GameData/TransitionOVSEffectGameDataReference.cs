/*
 * Serializable reference that lazily resolves its ID to a TransitionOVSEffectGameData and caches
 * it. It exposes both the inherited StatusEffectComponent and the TransitionOVSEffectComponent of
 * that object. Each component getter resolves on a null m_data, and StateName and StateNameID read
 * through the transition component. The implicit conversion returns Data, so a non-null reference
 * converts to a non-null object.
 */
namespace Game.GameData
{
   using System;
   using UnityEngine;

   [Serializable]
   public class TransitionOVSEffectGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TransitionOVSEffectGameData m_data;
      public TransitionOVSEffectGameData Data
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
      /// The reference itself must not be null, because Data is read from it directly.
      /// </summary>
      public static implicit operator TransitionOVSEffectGameData(TransitionOVSEffectGameDataReference reference)
      {
         return reference.Data;
      }

      public override void AssignReference()
      {
         base.AssignReference();
         m_data = ResourceManager.GetGameDataObject(ID) as TransitionOVSEffectGameData;

         
         // The as cast turns both an unknown ID and an object of another type into null. Empty
         // then stands in, and the ID is cleared only in play mode.
         if (m_data == null)
         {
            m_data = TransitionOVSEffectGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public StatusEffectComponent StatusEffectComponent
      {
         get
         {
            if (m_data != null)
               return m_data.StatusEffectComponent;


            AssignReference();
            return m_data.StatusEffectComponent;
         }
      }

      public TransitionOVSEffectComponent TransitionOVSEffectComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TransitionOVSEffectComponent;


            AssignReference();
            return m_data.TransitionOVSEffectComponent;
         }
      }

      public VisualStateNameGameData StateName
      {
         get
         {
            return this.TransitionOVSEffectComponent.StateName;
         }
      }

      public Guid StateNameID
      {
         get
         {
            return this.TransitionOVSEffectComponent.StateNameID;
         }
      }

      

      /// <summary>
      /// Matches TransitionOVSEffectGameData.DataTypeID.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("08fa4a9c-7238-466e-bd5d-b7af55a73927"), 
};
   }
}
