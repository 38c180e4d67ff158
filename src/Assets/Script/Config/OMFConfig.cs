/*
 * Reads framework settings from an XML text asset loaded through Resources and exposes each
 * setting as a property. A single instance is created lazily by GetInstance, and its constructor
 * loads the default asset; LoadConfiguration can later point it at another asset and reload. Every
 * getter runs an XPath query against the shared XmlDocument on each access, so values are never
 * cached and reflect the most recent load. When no asset was found, a node is missing, or a number
 * fails to parse, the getter returns a fixed fallback instead of throwing.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

namespace Assets.Script.Config
{
    public class OMFConfig
    {
        #region 参数设置

        /// <summary>
        /// Set only after a TextAsset is found; while false, every property ignores _xmldoc and
        /// returns its fallback.
        /// </summary>
        bool _isload = false;
        /// <summary>
        /// Private so instances come only from GetInstance; because the default asset loads here,
        /// settings are readable as soon as the first GetInstance call returns, provided the asset
        /// exists.
        /// </summary>
        private OMFConfig()
        {
           LoadConfguration();
        }
        /// <summary>
        /// Created on the first GetInstance call and reused by every later call.
        /// </summary>
        private static OMFConfig _instance = null;
        /// <summary>
        /// Path handed to Resources.Load, which expects it relative to a Resources folder and
        /// without a file extension; LoadConfiguration(string) replaces it.
        /// </summary>
        string _xmlpath = "frameworkconfig";
        /// <summary>
        /// One document shared by all getters; each successful load replaces its content.
        /// </summary>
        XmlDocument _xmldoc = new XmlDocument();
        /************网络文件路径************/
        /// <summary>
        /// URL
        /// </summary>
        public string URL
        {
            get
            {
                // Every getter below follows the same pattern: query only when loaded, otherwise
                // fall through to the default.
                if (_isload)
                {
                    // Absolute path from the root Framework element; a differently named root or
                    // section yields null and therefore the empty-string fallback.
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/NetworkManager/URL");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 网络请求超时
        /// </summary>
        public int NetworkTimeOut
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/NetworkManager/TIMEOUT");
                    if (node != null)
                    {
                        try
                        {
                            return int.Parse(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            // A non-numeric value makes int.Parse throw; the message is logged and
                            // control falls to the default below, so a bad entry behaves like a
                            // missing one apart from the log line.
                            Debug.LogError(e.Message);
                        }
                    }
                }
                // Fallback of 3000 when the asset is unloaded or the node is missing or
                // unparsable.
                return 3 * 1000;
            }
        }

        /// <summary>
        /// 网络请求重试次数
        /// </summary>
        public int NetworkMaxRetry
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/NetworkManager/MAXRETRY");
                    if (node != null)
                    {
                        try
                        {
                            return int.Parse(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                        }
                    }
                }
                // Default of 0 when MAXRETRY is absent or unparsable.
                return 0;
            }
        }

        /// <summary>
        /// 网络请求重试间隔
        /// </summary>
        public int NetworkRetryInterval
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/NetworkManager/RETRYINTERVAL");
                    if (node != null)
                    {
                        try
                        {
                            return int.Parse(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                        }
                    }
                }
                // The retry interval likewise defaults to 0.
                return 0;
            }
        }

        public double TimeResetBuffer
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/NetworkManager/TIMERESETBUFFER");
                    if (node != null)
                    {
                        try
                        {
                            // Double.Parse accepts decimal text; a failure is logged and the
                            // getter falls back to 0.3.
                            return Double.Parse(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                        }
                    }
                }
                return 0.3f;
            }
        }


        /************调试日志************/
        /// <summary>
        /// 日志文件路径
        /// </summary>
        public string DebugLogFilePath
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/DebugConsole/DebugLogFilePath");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 日志文件写入大小
        /// </summary>
        public long LogFileMaxSize
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/DebugConsole/LogFileMaxSize");
                    if (node != null)
                    {
                        long val = long.MaxValue;
                        // The configured number is scaled by 1024 * 1024, e.g. "5" becomes 5 *
                        // 1048576 = 5242880; text that TryParse rejects yields long.MaxValue, the
                        // same as an absent node.
                        return long.TryParse(node.InnerText, out val) ? val * 1024 * 1024 : long.MaxValue;
                    }
                }
                return long.MaxValue;
            }
        }

        /// <summary>
        /// 是否启用调试
        /// </summary>
        public bool DeBugEnable
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/DebugConsole/Enable");
                    // Exact, case-sensitive match: only the text True enables this, while true,
                    // TRUE or text padded with whitespace all read as false.
                    if (node != null && node.InnerText == "True")
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 是否追加写入日志文件
        /// </summary>
        public bool AppendFile
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/DebugConsole/AppendFile");
                    // Same exact True comparison as DeBugEnable.
                    if (node != null && node.InnerText == "True")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 异常日志文件路径
        /// </summary>
        public string ExceptionManagerLogDir
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/ExceptionManager/LogDir");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 静态文件路径
        /// </summary>
        public string StaticFilePath
        {
            get
            {
                if (_isload)
                {
                    // Read from the NetworkManager section, not from FileServer like the other
                    // file-server paths.
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/NetworkManager/StaticFilePath");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 是否收集网络流量
        /// </summary>
        public bool NetworkTrafficCollect
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/DebugConsole/NetworkTrafficCollect");
                    // Unlike the exact True checks, this is a case-insensitive substring match, so
                    // True, TRUE or any text containing true turns it on.
                    if (node != null && Regex.IsMatch(node.InnerText, "true", RegexOptions.IgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 是否生成所有的日志
        /// </summary>
        public bool IsDumpAllLogs
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/DebugConsole/IsDumpAllLogs");
                    // Same case-insensitive substring test as NetworkTrafficCollect.
                    if (node != null && Regex.IsMatch(node.InnerText, "true", RegexOptions.IgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 文件服务器地址
        /// </summary>
        public string FileServerURL
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/FileServer/URL");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// 文件服务器下载地址
        /// </summary>
        public string FileServerDownloadURL
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/FileServer/DownloadURL");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 文件服务器静态文件夹
        /// </summary>
        public string FileServerStaticFileFolderPath
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/FileServer/StaticFileFolderPath");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 文件服务器超时
        /// </summary>
        public int FileServerTimeOut
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/FileServer/TIMEOUT");
                    if (node != null)
                    {
                        try
                        {
                            return int.Parse(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message);
                        }
                    }
                }
                // Same 3000 fallback as NetworkTimeOut, but the value comes from the FileServer
                // section, so the two timeouts are configured independently.
                return 3 * 1000;
            }
        }

        /// <summary>
        /// 告警服务器开关
        /// </summary>
        public bool AlertServerEnable
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/AlertServer/Enable");
                    // Exact True comparison, as in DeBugEnable.
                    if (node != null && node.InnerText == "True")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 告警服务器地址
        /// </summary>
        public string AlertServerURL
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/AlertServer/URL");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// ResourceManager的开关，可以记录资产包加载器的加载信息
        /// </summary>
        public bool ResourceManagerEnable
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/AssetBundle/Enable");
                    // Reads the AssetBundle section and requires the exact text True.
                    if (node != null && node.InnerText == "True")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// ResourceManager的服务器上的版本文件
        /// </summary>
        public string VersionFile
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/AssetBundle/VersionFile");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// ResourceManager的服务器资产包IOS的地址
        /// </summary>
        public string IOSURL
        {
            get
            {
                if (_isload)
                {
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/AssetBundle/IOSURL");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// ResourceManager的服务器资产包Android的地址
        /// </summary>
        public string AndoridURL
        {
            get
            {
                if (_isload)
                {
                    // The XML element must be spelled AndoridURL, exactly as queried here, for the
                    // value to be found.
                    XmlNode node = _xmldoc.SelectSingleNode("/Framework/AssetBundle/AndoridURL");
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
                return string.Empty;
            }
        }

        #endregion

        #region 加载配置文件
        
        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="filename"></param>
        public void LoadConfiguration(string filename)
        {
            // The path is replaced first so the shared LoadConfguration reads the new asset.
            _xmlpath = filename;
            // Cleared before reloading so that, if the new asset is not found, getters return
            // defaults instead of reading the document left from the previous load.
            _isload = false;
            LoadConfguration();
        }

        /// <summary>
        /// 获取单实例
        /// </summary>
        /// <returns></returns>
        public static OMFConfig GetInstance()
        {
            // Lazy creation: the first call constructs the instance and so loads the default
            // asset; later calls return the same object.
            if (_instance == null)
            {
                _instance = new OMFConfig();
            }
            return _instance;
        }

        /// <summary>
        /// load
        /// </summary>
        void LoadConfguration()
        {
            // Resources.Load returns null for a missing asset, and the early return then leaves
            // _isload false, so every getter keeps returning its default.
            TextAsset _ta = (TextAsset)Resources.Load(_xmlpath, typeof(TextAsset));
            if (_ta == null)
                return;
            _isload = true;
            // With the resolver cleared, XmlDocument does not fetch external DTDs or entities
            // referenced in the asset text.
            _xmldoc.XmlResolver = null;
            // Parses the asset text from memory; Load replaces whatever the document held before.
            _xmldoc.Load(new StringReader(_ta.text));
        }

        #endregion
    }
}
