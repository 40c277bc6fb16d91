/*
 * Defines attributes that attach editor and runtime metadata to script methods and classes, which
 * reflection can read back from the tagged member. Most carry parameter names, indexes or type
 * names as strings or enum values. BaseScriptParamAttribute holds the description of one method
 * parameter: display name, description, default value as text, and an optional browser, file
 * filter or data-type GUID. ScriptParam0Attribute to ScriptParam7Attribute are identical
 * subclasses, one per parameter position. Because each is a separate type with AllowMultiple
 * false, a method can describe up to eight parameters, each at most once.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
namespace Game
{
    /// <summary>
    /// Marks a method that adjusts a stat; the stored values are parameter names as strings, not
    /// parameter values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AdjustStatAttribute : Attribute
    {
        /// <summary>
        /// Overload for methods with no label parameter, so ParamLabelName is empty instead of
        /// null.
        /// </summary>
        public AdjustStatAttribute(string paramTypeName, string paramValueName)
        {
            ParamTypeName = paramTypeName;
            ParamValueName = paramValueName;
            ParamLabelName = string.Empty;
        }

        public AdjustStatAttribute(string paramTypeName, string paramValueName, string paramLabelName)
        {
            ParamTypeName = paramTypeName;
            ParamValueName = paramValueName;
            ParamLabelName = paramLabelName;
        }

        /// <summary>
        /// Setters are private, so the values fixed by the attribute constructor cannot change
        /// afterwards.
        /// </summary>
        public string ParamTypeName { get; private set; }
        public string ParamValueName { get; private set; }
        public string ParamLabelName { get; private set; }
    }

    /// <summary>
    /// AllowMultiple is false, so a method names at most one parameter type for its skill-check
    /// token.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class SkillCheckTokenAttribute : Attribute
    {
        public SkillCheckTokenAttribute(string paramTypeName)
        {
            ParamTypeName = paramTypeName;
        }

        public string ParamTypeName { get; private set; }
    }

    /// <summary>
    /// This class is not sealed, unlike the others here, so it can be subclassed; AllowMultiple
    /// keeps its default of false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ScriptDisplayStringAttribute : Attribute
    {
        public ScriptDisplayStringAttribute(string functionName) { FunctionName = functionName; }
        public string FunctionName { get; private set; }
    }

    /// <summary>
    /// AllowMultiple and Inherited are both true, so a class can list events in several attributes
    /// and subclasses inherit them when inherited attributes are requested.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ScriptEventTypeAttribute : Attribute
    {
        /// <summary>
        /// The params array is stored as passed; an attribute written with no arguments stores an
        /// empty array.
        /// </summary>
        public ScriptEventTypeAttribute(params ScriptEvent.ScriptEvents[] scriptEventTypes) { ScriptEventTypes = scriptEventTypes; }
        public ScriptEvent.ScriptEvents[] ScriptEventTypes { get; private set; }
    }

    /// <summary>
    /// Carries no data; only its presence on a method matters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ScriptRequiresPotentialTargetCacheAttribute : Attribute
    {
        public ScriptRequiresPotentialTargetCacheAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ScriptSyncInfoAttribute : Attribute
    {
        /// <summary>
        /// The two indexes point into the tagged method's parameter list, to the parameter holding
        /// the synced name and the one holding the value.
        /// </summary>
        public ScriptSyncInfoAttribute(Scripts.ScriptSyncType syncType, int nameParamIndex, int valueParamIndex)
        {
            SyncType = syncType;
            NameParamIndex = nameParamIndex;
            ValueParamIndex = valueParamIndex;
            // Read-only is the default so that every sync type other than Write leaves it true.
            IsReadOnly = true;

            // For example, ScriptSyncType.Write sets IsReadOnly to false, and any other value
            // keeps it true.
            switch (syncType)
            {
                case Scripts.ScriptSyncType.Write:
                    IsReadOnly = false;
                    break;
            }
        }

        public Scripts.ScriptSyncType SyncType { get; private set; }
        public int NameParamIndex { get; private set; }
        public int ValueParamIndex { get; private set; }
        public bool IsReadOnly { get; private set; }
    }

    /// <summary>
    /// Abstract base shared by the eight positional parameter attributes; the subclasses only
    /// forward their constructors here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public abstract class BaseScriptParamAttribute : Attribute
    {
        /// <summary>
        /// True once DataTypeGuid holds its final value, either because SetGuid ran or because a
        /// constructor with no data type ID left the GUID empty.
        /// </summary>
        bool m_guidSet;
        /// <summary>
        /// Non-string defaults become text through ToString, so an int 5 is stored as "5" and a
        /// bool true as "True".
        /// </summary>
        protected BaseScriptParamAttribute(string displayName, string description, object defaultValue) : this(displayName, description, defaultValue.ToString()) { }
        /// <summary>
        /// With no data type ID there is nothing to parse, so the flag is set directly and
        /// DataTypeGuid stays Guid.Empty.
        /// </summary>
        protected BaseScriptParamAttribute(string displayName, string description, string defaultValue)
        {
            DisplayName = displayName;
            Description = description;
            DefaultValue = defaultValue;
            DataTypeID = string.Empty;
            FileExtension = string.Empty;
            RootDirectory = string.Empty;
            Browser = Scripts.BrowserType.None;
            m_guidSet = true;
        }
        /// <summary>
        /// Same as the three-string constructor, but also records which browser the parameter uses.
        /// </summary>
        protected BaseScriptParamAttribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser)
        {
            DisplayName = displayName;
            Description = description;
            DefaultValue = defaultValue;
            DataTypeID = string.Empty;
            FileExtension = string.Empty;
            RootDirectory = string.Empty;
            Browser = browser;
            m_guidSet = true;
        }

        /// <summary>
        /// The only constructor that takes a data type ID, and so the only one that parses it into
        /// a GUID during construction.
        /// </summary>
        protected BaseScriptParamAttribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser)
        {
            DisplayName = displayName;
            Description = description;
            DefaultValue = defaultValue;
            DataTypeID = dataTypeID;
            Browser = browser;
            FileExtension = string.Empty;
            RootDirectory = string.Empty;
            // SetGuid runs last so that DataTypeID is already assigned when it is parsed.
            SetGuid();
        }

        /// <summary>
        /// For file parameters: stores the extension filter and root directory, and leaves Browser
        /// as None and the GUID empty.
        /// </summary>
        protected BaseScriptParamAttribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory)
        {
            DisplayName = displayName;
            Description = description;
            DefaultValue = defaultValue;
            DataTypeID = string.Empty;
            FileExtension = fileExtension;
            RootDirectory = rootDirectory;
            Browser = Scripts.BrowserType.None;
            m_guidSet = true;
        }


        /// <summary>
        /// The position in this array matches the parameter position, so element i is the attribute
        /// type that describes parameter i; there are eight entries, for indexes 0 to 7.
        /// </summary>
        public static Type[] ScriptAttributeTypes = { typeof(ScriptParam0Attribute), typeof(ScriptParam1Attribute), typeof(ScriptParam2Attribute), typeof(ScriptParam3Attribute), typeof(ScriptParam4Attribute), typeof(ScriptParam5Attribute), typeof(ScriptParam6Attribute), typeof(ScriptParam7Attribute) };

        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public string DefaultValue { get; private set; }
        public string DataTypeID { get; private set; }
        public string FileExtension { get; private set; }
        public string RootDirectory { get; private set; }
        public Scripts.BrowserType Browser { get; private set; }

        /// <summary>
        /// Starts as Guid.Empty, which is also the value left when the data type ID cannot be
        /// parsed.
        /// </summary>
        Guid m_dataTypeGuid = Guid.Empty;
        public Guid DataTypeGuid
        {
            get
            {
                // If the GUID has not been resolved yet, it is parsed on first read, so callers
                // never see a value that depends on when they read it.
                if (!m_guidSet)
                {
                    SetGuid();
                }
                return m_dataTypeGuid;
            }
            private set
            {
                m_dataTypeGuid = value;
            }
        }

        /// <summary>
        /// Tries to turn DataTypeID into a GUID. After this, exactly one of DataTypeGuid and
        /// DataTypeID holds the type: the parsed GUID, or the original string if parsing failed.
        /// </summary>
        protected void SetGuid()
        {
            try
            {
                // The Guid(string) constructor throws on null or badly formatted input, and that
                // is what sends control to the catch block.
                DataTypeGuid = new Guid(DataTypeID);
                // On success the string is cleared, because DataTypeGuid now carries the same
                // information.
                DataTypeID = null;
            }
            catch (Exception)
            {
                // On failure DataTypeID keeps its text, so a readable but non-GUID identifier is
                // not lost.
                DataTypeGuid = Guid.Empty;
            }
            // Set after both outcomes, so a failed parse is not retried on every read of
            // DataTypeGuid.
            m_guidSet = true;
        }
    }

    /// <summary>
    /// Describes the method's first parameter; the five constructors mirror the base overloads
    /// one-to-one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam0Attribute : BaseScriptParamAttribute
    {
        /// <summary>
        /// The object overload lets a non-string constant be the default; it is converted to text
        /// in the base.
        /// </summary>
        public ScriptParam0Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam0Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam0Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam0Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam0Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the second parameter; the code is the same as position 0 apart from the type name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam1Attribute : BaseScriptParamAttribute
    {
        public ScriptParam1Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam1Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam1Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam1Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam1Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the third parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam2Attribute : BaseScriptParamAttribute
    {
        public ScriptParam2Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam2Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam2Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam2Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam2Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the fourth parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam3Attribute : BaseScriptParamAttribute
    {
        public ScriptParam3Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam3Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam3Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam3Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam3Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the fifth parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam4Attribute : BaseScriptParamAttribute
    {
        public ScriptParam4Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam4Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam4Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam4Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam4Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the sixth parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam5Attribute : BaseScriptParamAttribute
    {
        public ScriptParam5Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam5Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam5Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam5Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam5Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the seventh parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam6Attribute : BaseScriptParamAttribute
    {
        public ScriptParam6Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam6Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam6Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam6Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        public ScriptParam6Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }

    /// <summary>
    /// Describes the eighth and last parameter; a method with more parameters has no attribute type
    /// for index 8 or above.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ScriptParam7Attribute : BaseScriptParamAttribute
    {
        public ScriptParam7Attribute(string displayName, string description, object defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam7Attribute(string displayName, string description, string defaultValue) : base(displayName, description, defaultValue) { }
        public ScriptParam7Attribute(string displayName, string description, string defaultValue, Scripts.BrowserType browser) : base(displayName, description, defaultValue, browser) { }
        public ScriptParam7Attribute(string displayName, string description, string defaultValue, string dataTypeID, Scripts.BrowserType browser) : base(displayName, description, defaultValue, dataTypeID, browser) { }
        /// <summary>
        /// Passing an extension and a directory picks the file overload in the base, which leaves
        /// Browser as None.
        /// </summary>
        public ScriptParam7Attribute(string displayName, string description, string defaultValue, string fileExtension, string rootDirectory) : base(displayName, description, defaultValue, fileExtension, rootDirectory) { }
    }
}
