/*
 * Gathers what one disaster sequence has done: how many disasters of each type occurred, and which
 * regions, disaster types and cities it has touched, each list holding distinct values.
 * SetInitialRegionId starts the record from the first block, UpdateData adds each later
 * SequenceData entry, and InsertSequenceDamangedCities is called separately for cities. Serialize
 * writes enum values as ints and the count dictionary as a list of K/V maps. Deserialize rebuilds
 * the same structures from that shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Script.Data;
using Assets.Script.SaveLoad;

using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    public class DisasterSequenceGeneralData
    {
        public int sequenceId;
        public int initialRegionId;
        /// <summary>
        /// Number of disasters per type in the sequence; a type that is absent has had none yet.
        /// </summary>
        public Dictionary<EDisasterType, int> sequenceDisasterCounts;

        public List<int> damagedRegions;
        public List<EDisasterType> sequenceDisasterTypes;
        public List<int> sequenceDamagedCities;

        public DisasterSequenceGeneralData()
        {
            sequenceId = 0;
            initialRegionId = 0;

            damagedRegions = new List<int>();
            sequenceDisasterTypes = new List<EDisasterType>();
            sequenceDamagedCities = new List<int>();
            sequenceDisasterCounts = new Dictionary<EDisasterType, int>();
        }

        /// <summary>
        /// If the block id is not in the world block dictionary, nothing is recorded, not even the
        /// sequence id.
        /// </summary>
        public void SetInitialRegionId(int sequenceId, int blockId, EDisasterType disasterType)
        {
            Block block;
            bool isFind = WorldManager.Instance.GetBlockDictionary().TryGetValue(blockId, out block);
            if (isFind)
            {
                this.sequenceId = sequenceId;

                initialRegionId = block.regionId;

                // The first disaster of a type sets its count to 1 and later ones add 1, so two
                // floods give 2.
                if (sequenceDisasterCounts.ContainsKey(disasterType))
                {
                    sequenceDisasterCounts[disasterType]++;
                }
                else
                {
                    sequenceDisasterCounts[disasterType] = 1;
                }

                InsertDamagedRegions(blockId);

                InsertSequenceDisasterTypes(disasterType);
            }
        }

        /// <summary>
        /// Counts the same way as SetInitialRegionId, but leaves the sequence id and initial region
        /// unchanged.
        /// </summary>
        public void UpdateData(SequenceData data)
        {
            if (sequenceDisasterCounts.ContainsKey(data.disasterType))
            {
                sequenceDisasterCounts[data.disasterType]++;
            }
            else
            {
                sequenceDisasterCounts[data.disasterType] = 1;
            }

            InsertDamagedRegions(data.blockId);
            InsertSequenceDisasterTypes(data.disasterType);
        }

        public void InsertDamagedRegions(int blockId)
        {
            Block block;
            bool isFind = WorldManager.Instance.GetBlockDictionary().TryGetValue(blockId, out block);
            if (isFind)
            {
                // Recreated when null, because the field is public and can be replaced from
                // outside.
                if (damagedRegions == null)
                {
                    damagedRegions = new List<int>();
                }

                // Regions stay distinct: several blocks in one region add that region once.
                if (!damagedRegions.Contains(block.regionId))
                {
                    damagedRegions.Add(block.regionId);
                }
            }
        }

        public void InsertSequenceDisasterTypes(EDisasterType type)
        {
            if (sequenceDisasterTypes == null)
            {
                sequenceDisasterTypes = new List<EDisasterType>();
            }

            if (!sequenceDisasterTypes.Contains(type))
            {
                sequenceDisasterTypes.Add(type);
            }
        }

        public void InsertSequenceDamangedCities(int cityId)
        {
            if (sequenceDamagedCities == null)
            {
                sequenceDamagedCities = new List<int>();
            }

            // A city id of 0 is never recorded, and repeated ids are skipped.
            if (cityId != 0 && !sequenceDamagedCities.Contains(cityId))
            {
                sequenceDamagedCities.Add(cityId);
            }
        }

        /// <summary>
        /// Ordinals become save keys through T, so the member order must stay fixed for saves to
        /// load.
        /// </summary>
        private enum SaveLoadItem
        {
            INITIALREGIONID,
            DAMAGEDREGIONS,
            SEQUENCEDISASTERTYPES,
            SEQUENCEDAMAGEDCITIES,
            SEQUENCEDISASTERCOUNTS
        }

        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            
            data[T(SaveLoadItem.INITIALREGIONID)] = initialRegionId;
            // The list object itself goes into the dictionary, not a copy.
            data[T(SaveLoadItem.DAMAGEDREGIONS)] = damagedRegions;

            // Disaster types are stored as ints, so the save data holds plain numbers.
            var disasterTypes = new List<object>();
            for (int ii = 0; ii < sequenceDisasterTypes.Count; ii++)
            {
                disasterTypes.Add((int)sequenceDisasterTypes[ii]);
            }
            data[T(SaveLoadItem.SEQUENCEDISASTERTYPES)] = disasterTypes;
            data[T(SaveLoadItem.SEQUENCEDAMAGEDCITIES)] = sequenceDamagedCities;

            // Each pair becomes a small map, with K holding the type as an int and V holding its
            // count.
            var disasterCounts = new List<object>();
            foreach (KeyValuePair<EDisasterType, int> pair in sequenceDisasterCounts)
            {
                Dictionary<string, object> countData = new Dictionary<string,object>();
                countData["K"] = (int)(pair.Key);
                countData["V"] = pair.Value;

                disasterCounts.Add(countData);
            }

            data[T(SaveLoadItem.SEQUENCEDISASTERCOUNTS)] = disasterCounts;

            return data;
        }

        public void Deserialize(SerializationContext context, Utilities.CWDictionary<string, object> data)
        {
            initialRegionId = Convert.ToInt32(data[T(SaveLoadItem.INITIALREGIONID)]);

            // A missing or differently typed entry yields null from as, which leaves an empty
            // list.
            var regionsList = data[T(SaveLoadItem.DAMAGEDREGIONS)] as List<object>;
            damagedRegions = new List<int>();
            for (int ii = 0; regionsList != null && ii < regionsList.Count; ii++)
            {
                damagedRegions.Add(Convert.ToInt32(regionsList[ii]));
            }

            if (regionsList != null)
            {
                // The source list inside the save data is emptied after it has been copied.
                regionsList.Clear();
            }
            regionsList = data[T(SaveLoadItem.SEQUENCEDISASTERTYPES)] as List<object>;
            sequenceDisasterTypes = new List<EDisasterType>();
            for (int ii = 0; regionsList != null && ii < regionsList.Count; ii++)
            {
                sequenceDisasterTypes.Add((EDisasterType)(Convert.ToInt32(regionsList[ii])));
            }

            if (regionsList != null)
            {
                regionsList.Clear();
            }
            regionsList = data[T(SaveLoadItem.SEQUENCEDAMAGEDCITIES)] as List<object>;
            sequenceDamagedCities = new List<int>();
            for (int ii = 0; regionsList != null && ii < regionsList.Count; ii++)
            {
                sequenceDamagedCities.Add(Convert.ToInt32(regionsList[ii]));
            }

            // Existing counts are dropped before the saved pairs are applied; if a type repeats,
            // the last count read wins.
            sequenceDisasterCounts.Clear();
            var countsList = data[T(SaveLoadItem.SEQUENCEDISASTERCOUNTS)] as List<object>;
            for (int ii = 0; countsList != null && ii < countsList.Count; ii++)
            {
                // Each entry is expected to be a map with both K and V keys, as Serialize writes
                // it.
                var countData = countsList[ii] as Dictionary<string, object>;
                EDisasterType type = (EDisasterType)Convert.ToInt32(countData["K"]);
                int count = Convert.ToInt32(countData["V"]);
                sequenceDisasterCounts[type] = count;
            }
        }
    }
}
