/*
 * Static holder for shared lookup state: a string-to-Type Mapper, a FileMapper from string keys to
 * StaticFileInfo records, a fixed CSV hash file name and the folder name CSV.
 */
using Assets.Script.Plugin.Utilities;
using System;
using System.Collections.Generic;

namespace Assets.Script.Config
{
    public static class ModelKeyConfig
    {
        public static OMFMapper<string, Type> Mapper = new OMFMapper<string, Type>();
        public static readonly Dictionary<string, StaticFileInfo> FileMapper = new Dictionary<string, StaticFileInfo>();
        public static readonly string StaticHashFileName = "static_files_hash.csv";

        public static readonly string StaticFilePath = "CSV";
        /// <summary>
        /// Pairs a model type name with a local asset path; the constructor sets both, and both
        /// stay public and writable afterwards.
        /// </summary>
        public class StaticFileInfo
        {
            public string modelTypeName;
            public string localAssetPath;
            public StaticFileInfo(string modelTypeName, string localAssetPath)
            {
                this.modelTypeName = modelTypeName;
                this.localAssetPath = localAssetPath;
            }
        }

    }
}
