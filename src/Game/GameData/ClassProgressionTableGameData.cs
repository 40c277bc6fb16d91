/*
 * Class progression table record that adds category names and per-level ability point unlocks to
 * the base progression table. Once AssignComponentLinks has set ClassProgressionTableComponent,
 * GetCategoryName turns a category flag into display text through GetCategoryNameId, and
 * GetLevelAbilityPoints filters the unlocks by level.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace Game.GameData
{
    public class ClassProgressionTableGameData : BaseProgressionTableGameData
    {
        public const string DataTypeID = "42f11248-4c19-4bb9-a7a9-2ee3ab57f09e";
        public const string BundleName = "progressiontables";

        static private ClassProgressionTableGameData s_empty;
        /// <summary>
        /// Created on first access and shared afterwards, giving callers a non-null placeholder
        /// table.
        /// </summary>
        new static public ClassProgressionTableGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ClassProgressionTableGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public ClassProgressionTableComponent ClassProgressionTableComponent { get; private set; }
        public ProgressionCategory[] CategoryNames { get { return ClassProgressionTableComponent.CategoryNames; } }
        public ProgressionPointUnlock[] AbilityPointUnlocks { get { return ClassProgressionTableComponent.AbilityPointUnlocks; } }

        /// <summary>
        /// Calls the base first, then uses the component type's Empty placeholder when the record
        /// lacks this component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            ClassProgressionTableComponent = GetComponent(typeof(ClassProgressionTableComponent)) as ClassProgressionTableComponent;
            if (ClassProgressionTableComponent == null)
            {
                ClassProgressionTableComponent = Game.GameData.ClassProgressionTableComponent.Empty;
            }
        }

        public string GetCategoryName(ProgressionCategoryFlag categoryFlag)
        {
            DatabaseString nameId = GetCategoryNameId(categoryFlag);
            // An invalid id, from no match or no category list, gives an empty string without a
            // text lookup.
            return nameId.IsValidString ? nameId.GetText() : string.Empty;
        }

        /// <summary>
        /// Returns the first CategoryNames entry whose Category Has finds in categoryFlag, so array
        /// order decides when the flag covers several categories; a null list or no match gives a
        /// default DatabaseString.
        /// </summary>
        public DatabaseString GetCategoryNameId(ProgressionCategoryFlag categoryFlag)
        {
            if (CategoryNames == null)
            {
                return new DatabaseString();
            }

            foreach (ProgressionCategory names in CategoryNames)
            {
                if (categoryFlag.Has(names.Category))
                {
                    return new DatabaseString(names.DisplayNameStringTable, names.DisplayName);
                }
            }

            return new DatabaseString();
        }

        /// <summary>
        /// Runs lazily as an iterator and yields each unlock whose Level equals level exactly:
        /// unlocks at levels 1, 3 and 3 with level 3 give two results, and a null array gives none.
        /// </summary>
        public IEnumerable<ProgressionPointUnlock> GetLevelAbilityPoints(int level)
        {
            if (AbilityPointUnlocks == null)
            {
                yield break;
            }

            foreach (ProgressionPointUnlock unlock in AbilityPointUnlocks)
            {
                if (unlock.Level == level)
                {
                    yield return unlock;
                }
            }
        }
    }
}
