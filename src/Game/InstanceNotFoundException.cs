/*
 * Defines exceptions for a missing instance, named by GUID and optionally by component type, and
 * for a failed script or conditional, which wraps the underlying exception.
 */
using System;

namespace Game
{
    public class InstanceNotFoundException : Exception
    {
        private Guid m_guid;
        private string m_guidString;
        private Type m_component;
        public InstanceNotFoundException(Guid guid)
        {
            m_guid = guid;
            m_guidString = m_guid.ToString();
            // A GUID that maps to a special character instance gets that type appended in
            // parentheses after the GUID text; any other GUID keeps its plain text.
            var specialType = Game.SpecialCharacterInstanceID.GetSpecialTypeFromGuid(m_guid);
            if (specialType != Game.SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid)
            {
                m_guidString = m_guidString + " (" + specialType + ")";
            }
        }
        public InstanceNotFoundException(Guid guid, Type component) : this(guid)
        {
            m_component = component;
        }

        public override string Message
        {
            get
            {
                // Supplying a component type switches to the component-specific message; otherwise
                // the generic instance message is built from the same GUID text.
                if (m_component != null)
                {
                    return "'" + m_component.Name + "' component not found for " + m_guidString + ".";
                }
                return "Instance not found for " + m_guidString + ".";
            }
        }
    }
}

namespace Onyx
{
    public class ScriptException : Exception
    {
        public ScriptException(Exception innerException) : base("Failed to execute script or conditional.", innerException)
        {
        }
    }
}
