/*
 * Loads hurricane tracks from a tab-separated config file into a dictionary keyed by start point
 * id. Parsing runs once, in the constructor. Each DisasterTrackInfo maps track ids to lists of
 * block-id paths and keeps a TravelTime taken from an optional fourth column. GetTrackDictionary
 * returns the live dictionary, not a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Data
{
	/// <summary>
	/// Several rows may share a start point and track id, so each track id holds a list of paths,
	/// one for each such row.
	/// </summary>
	public class DisasterTrackInfo
	{
        public Dictionary<int, List<List<int>>> trackBlockIds = null;
        public int TravelTime = 0;

        public DisasterTrackInfo()
        {           
            trackBlockIds = new Dictionary<int, List<List<int>>>();
        }
    }

    public class DisasterStartPointAnalyzer
	{
		private Dictionary<int, DisasterTrackInfo> _trackDictionary = null;

        private string trackFileName = "disaster_hurricane_track.txt";

        public DisasterStartPointAnalyzer()
        {
            _InitDisasterTracks();
        }

        public Dictionary<int, DisasterTrackInfo> GetTrackDictionary()
        {
            return _trackDictionary;
        }


        private void _InitDisasterTracks()
        {
            trackFileName = "Common/CommonCsv/" + trackFileName;
            string configBuff  = Singleton<ConfigLoader>.Instance.LoadConfig(trackFileName);

            StringReader reader = new StringReader(configBuff);
            _trackDictionary = new Dictionary<int,DisasterTrackInfo>();
            // The first line is read and dropped as a header before the loop begins.
            string line = reader.ReadLine();
            while ((line = reader.ReadLine()) != null)
            {
                string[] sp = line.Split('\t');

                // A row with fewer than three columns ends parsing, so no rows after it are read.
                if (sp.Length < 3)
                    return;

                int startPointId = -1;
                bool parsed = int.TryParse(sp[0], out startPointId);

                if (parsed)
                {
                    if (!_trackDictionary.ContainsKey(startPointId))
                    {
                        _trackDictionary.Add(startPointId, new DisasterTrackInfo());
                    }

                    int trackTime = -1;
                    // TravelTime is stored per start point, so a later row with a parsable fourth
                    // column overwrites an earlier value.
                    if (sp.Length >= 4)
                        if (Int32.TryParse(sp[3], out trackTime))
                            _trackDictionary[startPointId].TravelTime = trackTime; 

                    int trackId = -1;
                    parsed = int.TryParse(sp[1], out trackId);
                    if (parsed)
                    {
                        // Example: the row "4\t2\t10,11,x\t30" adds the path [10, 11] under start
                        // point 4, track 2, logs a warning for "x", and sets TravelTime to 30.
                        string[] trackBlock = sp[2].Split(',');
                        List<int> blockId = new List<int>();
                        for (int i = 0; i < trackBlock.Length; ++i)
                        {
                            string block = trackBlock[i];
                            int regionId = -1;
                            parsed = int.TryParse(block, out regionId);
                            if (parsed)
                            {
                                blockId.Add(regionId);
                            }
                            else
                            {
                                Debug.LogWarning("No content found for disaster track block id");
                            }
                        }

                        if (!_trackDictionary[startPointId].trackBlockIds.ContainsKey(trackId))
                        {
                            _trackDictionary[startPointId].trackBlockIds.Add(trackId, new List<List<int>>());
                        }

                        _trackDictionary[startPointId].trackBlockIds[trackId].Add(new List<int>(blockId));
                    }
                    else
                    {
                        // The start point entry, and any TravelTime, is still created before a bad
                        // track id skips the rest of this row.
                        Debug.LogWarning("No content found for disaster start point id");
                    }
                    continue;
                }
                else
                {
                    // A start point id that cannot be parsed stops reading altogether, while a bad
                    // track id skips only its own row.
                    Debug.LogWarning("No content found for start point id");
                    return;
                }
			}
        }
    }
}
