/*
 * Game-data object for a topic that exposes the value, display name, icons and positive and
 * negative descriptions held by one TopicComponent. It adapts these to the tooltip, display-name
 * and icon interfaces. AssignComponentLinks fills TopicComponent and must run before any
 * forwarding member is used. The sprite methods turn the icon paths into keys into the game-system
 * icon atlas.
 */
namespace Game.GameData
{
   using System.IO;
   using Game.UI;
   using Onyx;
   using UnityEngine;
   
   public class TopicGameData : GameDataObject, IAbilityTooltipContent, IDisplayName, IIcon
   {
      public const string DataTypeID = "56878498-81a5-4140-86b6-01cfd09041f1";
      public const string BundleName = "characters";

      #region GameDataObject Members

      private static TopicGameData s_empty;
      /// <summary>
      /// Created lazily once and initialized with InitEmptyGameDataObject; later calls return the
      /// same object.
      /// </summary>
      public static TopicGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TopicGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TopicComponent TopicComponent
      {
         get;
         private set; 
      }

      
      public int Value
      {
         get
         {
            return this.TopicComponent.Value;
         }
      }


    /// <summary>
    /// DisplayName is an int; the display text itself comes from the GetDisplayName overloads.
    /// </summary>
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
            return this.TopicComponent.Icon;
         }
      }

      public string CircularIcon
      {
         get
         {
            return this.TopicComponent.CircularIcon;
         }
      }

      public int NegativeDescription
      {
         get
         {
            return this.TopicComponent.NegativeDescription;
         }
      }

      public string GetNegativeDescription()
      {
         return this.TopicComponent.GetNegativeDescription();
      }

      public string GetNegativeDescription(Gender gender)
      {
         return this.TopicComponent.GetNegativeDescription(gender);
      }


      public int PositiveDescription
      {
         get
         {
            return this.TopicComponent.PositiveDescription;
         }
      }

      public string GetPositiveDescription()
      {
         return this.TopicComponent.GetPositiveDescription();
      }

      public string GetPositiveDescription(Gender gender)
      {
         return this.TopicComponent.GetPositiveDescription(gender);
      }


    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();

      // When no TopicComponent is attached, TopicComponent.Empty is used instead, so the
      // forwarding members never read a null component after linking.
      TopicComponent = GetComponent(typeof(TopicComponent)) as TopicComponent;
      if (TopicComponent == null)
        TopicComponent = Game.GameData.TopicComponent.Empty;
    }

    /// <summary>
    /// Gives the same result as GetDisplayName(gender).
    /// </summary>
    public string GetName(Gender gender)
    {
      return this.GetDisplayName(gender);
    }

    public SpriteKey GetSpriteIcon()
    {
      // Only the file name without its extension is used as the sprite name, so an Icon of
      // "icons/topic.png" gives the sprite "topic" in the GameSystemIcons atlas.
      return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(this.Icon));
    }

    public SpriteKey GetCircularSpriteIcon()
    {
      // Applies the same mapping as GetSpriteIcon, but to CircularIcon.
      return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(this.CircularIcon));
    }

      #endregion

      #region IAbilityTooltipContent Members

      public string GetTooltipContent(GameObject owner, bool advancedMode)
      {
         return string.Empty; // no need to display any additional information for this data type.
      }

      #endregion
   }
}
