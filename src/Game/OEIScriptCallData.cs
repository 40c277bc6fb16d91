/*
 * Serializable record of one script call, holding a full name and a list of string parameters
 * behind properties; Parameters and ParameterData return the same list instance, and ParameterData
 * has no setter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// This holds all the data for the OEIScripts.
    /// </summary>
    [System.Serializable]
    public class OEIScriptCallData : OEIParameterizedCallData
    {
        public string m_fullName;
        public List<string> m_parameters = new List<string>();

        public string FullName
        {
            get { return m_fullName; }
            set { m_fullName = value; }
        }

        public List<string> Parameters
        {
            get { return m_parameters; }
            set { m_parameters = value; }
        }

        public List<string> ParameterData
        {
            get { return m_parameters; }
        }
    }
}
