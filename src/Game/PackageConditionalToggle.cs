/*
 * Deactivates its GameObject on enable unless the active product package contains every required
 * package and none of the auto-disable packages. Packages are compared as bit flags. Empty lists
 * impose no condition.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game
{
    public class PackageConditionalToggle : OnyxBehavior
    {
        public List<ProductPackage> RequiredPackages;
        public List<ProductPackage> AutoDisablePackages;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            if (!PassesPackageTest())
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A package counts as present when all of its bits are set in the active package. For
        /// example, with active bits 0101, a required 0100 passes, but a required 0110 fails
        /// because the AND gives 0100. A match on any auto-disable entry fails the test.
        /// </summary>
        public bool PassesPackageTest()
        {
            for (int i = 0; i < RequiredPackages.Count; i++)
            {
                if ((ProductConfiguration.ActivePackage & RequiredPackages[i]) == RequiredPackages[i])
                { /* Pass!  Don't do anything here! */ }
                else
                {
                    return false;
                }
            }            
            for (int i = 0; i < AutoDisablePackages.Count; i++)
            {
                if ((ProductConfiguration.ActivePackage & AutoDisablePackages[i]) == AutoDisablePackages[i])
                {
                    return false;
                }
                else
                { /* Pass! Don't do anything here! */ }
            }
            return true;
        }
    }
}
