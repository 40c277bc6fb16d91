/*
 * Fills the attached dropdown menu with the screen's supported resolutions that are at least 1280
 * wide and 720 tall, each wrapped in a serializable width, height and refresh-rate value. The
 * wrapper compares by all three numbers and shows a localized label. It also converts to and from
 * an ampersand-separated invariant string, so a chosen entry can be stored and read back as an
 * equal value.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Onyx;

namespace Game.UI
{
    /** Attach this to a UIDropdown widget to popular the resolution list */
    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIDropdownResolution : MonoBehaviour
    {
        // Not really a resolution object
        // This is required to make the widget happy 
        [Serializable]
        public class MyResolution
        {
            public int width;
            public int height;
            public int refreshRate;

            public MyResolution(Resolution r) : this(r.width, r.height, r.refreshRate)
            {
                this.width = r.width;
                this.height = r.height;
                this.refreshRate = r.refreshRate;
            }

            public MyResolution(int width, int height)
            {
                this.width = width;
                this.height = height;
                this.refreshRate = 60;
            }

            public MyResolution(int width, int height, int refreshRate) : this(width, height)
            {
                this.refreshRate = refreshRate;
            }

            public MyResolution(MyResolution other) : this(other.width, other.height, other.refreshRate)
            {
            }
            
            /// <summary>
            /// Parses the text made by SerialString, such as "1920&amp;1080&amp;60"; parts that are
            /// absent leave their field at 0, and this constructor never applies the default rate
            /// of 60.
            /// </summary>
            public MyResolution(string str)
            {
                var parts = str.Split('&');
                if (parts.Length >= 1)
                {
                    IntUtils.TryParseInvariant(parts[0], out width);
                }

                if (parts.Length >= 2)
                {
                    IntUtils.TryParseInvariant(parts[1], out height);
                }

                if (parts.Length >= 3)
                {
                    IntUtils.TryParseInvariant(parts[2], out refreshRate);
                }
            }

            public override bool Equals(object obj)
            {
                var other = obj as MyResolution;
                if (other != null)
                {
                    return other.width == width && other.height == height && other.refreshRate == refreshRate;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // Example: 1920x1080 at 60 gives 1920 + 14040 + 1020 = 16980; equal values always
                // give equal hashes.
                return width + height * 13 + refreshRate * 17;
            }

            public override string ToString()
            {
                return width.ToStringLocal() + "x" + height.ToStringLocal() + " @ " + GuiStringTable.Format(1420, refreshRate);
            }

            /// <summary>
            /// Uses invariant digits so the stored text parses the same under any locale, unlike
            /// ToString, which is for display only.
            /// </summary>
            public string SerialString()
            {
                return width.ToStringInvariant() + "&" + height.ToStringInvariant() + "&" + refreshRate.ToStringInvariant();
            }
        }

        private UIDropdownMenu m_Dropdown;

        private void Awake()
        {
            m_Dropdown = GetComponent<UIDropdownMenu>();

            // Both dimensions must meet the minimum, so 1366x768 and 1280x1024 are kept while
            // 1024x768 and 1600x700 are dropped.
            var resolutions = Screen.resolutions.Where(r => r.width >= 1280 && r.height >= 720);
            // Options holds plain objects, so each wrapper is cast; the dropdown's label comes
            // from ToString.
            m_Dropdown.Options = resolutions.Select(res => new MyResolution(res)).Cast<object>().ToArray();
        }
    }
}
