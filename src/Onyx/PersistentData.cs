using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Onyx
{

    /// <summary>
    /// Entity instances in the scene that have persistent data.
    /// </summary>
    public interface IPersistentData
    {
        /// <summary>
        /// Obtain a unique Guid for this type of persistent data.
        /// </summary>
        /// <returns>A Guid that uniquely identifies this type of persistent data.</returns>
        Guid GetTypeID();

        //
        // Versioning
        //

        /// <summary>
        /// Gets the persistent data's current save version. This saved into the save file, and is later used when loading to know what version
        /// the saved data was.
        /// </summary>
        /// <returns>The persistent data's current save version</returns>
        int GetSaveVersion();

        //
        // Saving
        //

        /// <summary>
        /// Called before the persistent data is saved.
        /// </summary>
        void PreSave();

        /// <summary>
        /// Check if the object should be saved.
        /// </summary>
        /// <returns>True if the entity should be saved.</returns>
        bool ShouldSave();

        /// <summary>
        /// Serialize the object to the provided BinaryWriter
        /// </summary>
        /// <param name="writer">Writer to serialize the object into</param>
        void Save(BinaryWriter writer);

        //
        // Loading
        //

        /// <summary>
        /// Load from the binary reader stream.
        /// </summary>
        /// <param name="reader">The BinaryReader object to use for reading</param>
        /// <param name="version">The version of the data being loaded</param>
        void Load(BinaryReader reader, int version);

        /// <summary>
        /// Called after the persistent data is loaded.
        /// </summary>
        void PostLoad();
    }

    /// <summary>
    /// Save function to serialize the object to a JSON StringBuilder
    /// </summary>
    public interface IPersistentDataJson : IPersistentData
    {
        /// <summary>
        /// Serialize the object to the provided StringBuilder as JSON
        /// </summary>
        /// <param name="jsonWriter">Writer to serialize the object into</param>
        void SaveJson(StringBuilder jsonWriter);

        /// <summary>
        /// Load the object from the provided JsonTextReader
        /// </summary>
        /// <param name="jsonReader">Reader to deserialize the object from</param>
        void LoadJson(JsonTextReader jsonReader);
    }
}
