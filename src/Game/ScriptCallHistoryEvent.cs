/*
 * Records one call of a flow-chart script or conditional, stamped with the local time at
 * construction, and renders it as a rich-text history line. Each constructor sets exactly one of
 * Script and Conditional and leaves Result, Error and Count at their starting values for the
 * holder to change. ToString builds the function name and the parameter list, adds a repeat count,
 * a TRUE/FALSE prefix for conditionals and red error text. Equals and GetHashCode compare the
 * call, result and error but ignore timestamp and count.
 */
using System;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game
{
    public struct ScriptCallHistoryEvent
    {
        public readonly ScriptCall Script;
        public readonly ConditionalCall Conditional;
        public bool Result;
        public string Error;
        public int Count;

        /// <summary>
        /// Taken once in the constructor and used only for display, so it never affects equality.
        /// </summary>
        private readonly DateTime m_timestamp;

        public ScriptCallHistoryEvent(ScriptCall call)
        {
            m_timestamp = DateTime.Now;
            Script = call;
            Conditional = null;
            Result = false;
            Error = string.Empty;
            Count = 1;
        }

        public ScriptCallHistoryEvent(ConditionalCall call)
        {
            m_timestamp = DateTime.Now;
            Script = null;
            Conditional = call;
            Result = false;
            Error = string.Empty;
            Count = 1;
        }

        private string GetFunctionName()
        {
            if (Script != null)
            {
                return GetFunctionName(Script.Data.FullName);
            }

            if (Conditional != null)
            {
                return GetFunctionName(Conditional.Data.FullName);
            }

            return "*null*";
        }

        /// <summary>
        /// Cuts the name after the last space before the first '(' and stops at that '(', so "bool
        /// IsTrue(Guid a)" gives startIndex 5 and returns Substring(5, 6), "IsTrue". With no '(',
        /// the text after the last space is kept through the final character. An empty string skips
        /// the loop and comes back unchanged.
        /// </summary>
        private static string GetFunctionName(string fullName)
        {
            int startIndex = 0;
            for (int i = 0; i < fullName.Length; ++i)
            {
                if (fullName[i] == ' ')
                {
                    startIndex = i + 1;
                }
                else if (fullName[i] == '(' || i == (fullName.Length - 1))
                {
                    return fullName.Substring(startIndex, (fullName[i] == '(' ? i : i + 1) - startIndex);
                }
            }
            return fullName;
        }

        public override string ToString()
        {
            string paramString = string.Empty;
            System.Collections.Generic.List<string> callParams = (Script == null) ? Conditional.Data.Parameters : Script.Data.Parameters;
            for (int i = 0; i < callParams.Count; ++i)
            {
                // LooksLikeGuid only tests the shape, so the Guid constructor can still throw; the
                // raw text is then used instead of a debug link.
                if (StringUtility.LooksLikeGuid(callParams[i]))
                {
                    try
                    {
                        Guid guid = new Guid(callParams[i]);
                        paramString += TextTagging.CreateDebugLinkText(guid, callParams[i]);
                    }
                    catch (FormatException)
                    {
                        //probably not a valid guid at this point
                        paramString += callParams[i];
                    }
                }
                else
                {
                    paramString += callParams[i];
                }

                // Adds the separator only between items, so the list has no trailing comma.
                if (i < callParams.Count - 1)
                {
                    paramString += ", ";
                }
            }

            string result = string.Format("{0}: {1}({2})", m_timestamp.ToLocalTime(), GetFunctionName(), paramString);
            // Count starts at 1, so the bold marker such as " x3" appears only after the holder
            // raises it.
            if (Count > 1)
            {
                result += " <b>x" + IntUtils.ToStringLocal(Count) + "</b>";
            }

            if (Conditional != null)
            {
                if (Result)
                {
                    result = TextTagging.CreateColorTag(UnityEngine.Color.green) + "\t[TRUE] </color>" + result;
                }
                else
                {
                    result = TextTagging.CreateColorTag(UnityEngine.Color.yellow) + "\t[FALSE] </color>" + result;
                }
            }

            if (!String.IsNullOrEmpty(Error))
            {
                // A non-empty Error turns the whole line red and appends the error text formatted
                // through the string table.
                return TextTagging.CreateColorTag(UnityEngine.Color.red) + result + GuiStringTable.Format(1731, Error) + "</color>";
            }

            return result;
        }

        /// <summary>
        /// Events that differ only in timestamp or Count compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ScriptCallHistoryEvent)
            {
                ScriptCallHistoryEvent other = (ScriptCallHistoryEvent)obj;
                return other.Script == Script &&
                       other.Conditional == Conditional &&
                       other.Result == Result &&
                       other.Error == Error;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Each part gets its own multiplier so that swapping which reference is set changes
            // the hash.
            return (Script == null ? 0 : Script.GetHashCode()) +
                (Conditional == null ? 0 : Conditional.GetHashCode() * 13) +
                Result.GetHashCode() * 23 +
                Error.GetHashCode() * 31;
        }
    }
}
