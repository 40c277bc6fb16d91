/*
 * Keeps every loaded chatter flow chart in a lookup keyed by ID, and a manifest of voice-over
 * variants keyed by filename. ReloadChatterBundles clears the lookup and reloads the variant
 * manifest for the default language. It then passes each bundle file found to LoadChatterBundle,
 * which merges the bundle's entries through AddChatterData. Lookups by ID use the hash; lookups by
 * filename or name scan every entry and return the first match. GetRandomChatterVariantFilename
 * reads the manifest to pick either the base voice file or one of its numbered variants.
 */
using OEIFormats.FlowCharts.Chatter;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using OEICommon;
using UnityEngine;
using Game;

public class ChatterDataManager
{
	Dictionary<Guid, ChatterData> m_chatterLookup = new Dictionary<Guid, ChatterData>();
	/// <summary>
	/// Maps a voice filename to the variant IDs from the manifest; only the list's count is used
	/// when picking a variant.
	/// </summary>
	Dictionary<string, List<int>> m_chatterVariants = new Dictionary<string, List<int>>();

	public void ReloadChatterBundles()
	{
		// Clear the lookup.
		m_chatterLookup.Clear();
		// The manifest is reloaded before any bundle is read, and it uses the default language
		// rather than a passed-in one.
		LoadChatterVariantManifest(Localization.DefaultLanguage);
		ResourceManager.LoadBundles("design/chatter", "*.chatterbundle", "Chatter", LoadChatterBundle, null);
	}
	
	void LoadChatterBundle(string filename)
	{
		ChatterBundle chatterBundle = ChatterBundle.LoadJson(filename);
		AddChatterData(chatterBundle.DataObjects);
	}

	/// <summary>
	/// Null lists are ignored. An ID already present is overwritten, so among duplicates the
	/// chatter added last wins.
	/// </summary>
	public void AddChatterData(List<ChatterData> chatterFiles)
	{
		if (chatterFiles == null)
			return;

		for (int i = 0; i < chatterFiles.Count; i++)
		{
			ChatterData flowChartData = chatterFiles[i];
			if (m_chatterLookup.ContainsKey(flowChartData.ID))
				m_chatterLookup[flowChartData.ID] = flowChartData;
			else
				m_chatterLookup.Add(flowChartData.ID, flowChartData);
		}
	}

	public ChatterData GetChatterData(Guid chatterID)
	{
		ChatterData data = null;
		m_chatterLookup.TryGetValue(chatterID, out data);
		return data;
	}

	public ChatterData GetChatterData(string chatterFilename)
	{
		foreach (var kvp in m_chatterLookup)
		{
			// Compares the full stored filename, including its directory and extension,
			// case-sensitively.
			if (string.Compare(kvp.Value.Filename, chatterFilename) == 0)
				return kvp.Value;
		}
		return null;
	}

	public IEnumerable<ChatterData> GetAllChatterFiles()
	{
		foreach (var chatter in m_chatterLookup.Values)
		{
			yield return chatter;
		}
	}

	public ChatterData FindChatterByName(string name)
	{
		foreach (var kvp in m_chatterLookup)
		{
			// Only the bare file name without directory or extension is compared, so "town_idle"
			// matches a stored "chatter/town_idle.chatter".
			if (StringUtility.CompareOrdinal(Path.GetFileNameWithoutExtension(kvp.Value.Filename), name, true) == 0)
				return kvp.Value;
		}
		return null;
	}

	/// <summary>
	/// Load a manifest of chatter variants. These are the variants in /exported and will be shipped with the game.
	/// </summary>
	/// <param name="language"></param>
	public void LoadChatterVariantManifest(Language language)
	{
		// Clearing first means a missing manifest file leaves no variants, and every voice file
		// then keeps its base name.
		m_chatterVariants.Clear();
		string fileLocation = FileUtility.CombinePath(Application.dataPath, "exported/localized", Localization.GetLanguageCode(language), "vo/chatter_variants.manifest");

		if (File.Exists(fileLocation))
		{
			OEIFormats.FlowCharts.Chatter.ChatterVariantManifestData manifestData = OEIFormats.FlowCharts.Chatter.ChatterVariantManifestData.LoadJson(fileLocation);
			int entryCount = manifestData.Entries.Count;
			for (int i = 0; i < entryCount; ++i)
			{
				List<int> variantIDs = manifestData.Entries[i].GetVariantIDs();
				// Dictionary.Add throws if the manifest lists the same filename twice.
				m_chatterVariants.Add(manifestData.Entries[i].Filename, variantIDs);
			}
		}
	}

	/// <summary>
	/// Given a voFilename, should check the variant manifest to see if we should use a variant, otherwise return the original filename. 
	/// </summary>
	/// <param name="voFilename"></param>
	/// <returns></returns>
	public string GetRandomChatterVariantFilename(string voFilename)
	{
		List<int> variantIDs = null;
		if (m_chatterVariants.TryGetValue(voFilename, out variantIDs))
		{
			// With 2 variants the result is 0, 1 or 2. A 0 keeps the base file; 2 turns "ch_x_5"
			// into "ch_x_5_v2".
			int variantExtra = OEIRandom.Range(0, variantIDs.Count + 1); //rng is not inclusive on the end.
			if (variantExtra > 0)
			{
				return voFilename + "_v" + variantExtra;
			}
		}
		return voFilename;
	}
}
