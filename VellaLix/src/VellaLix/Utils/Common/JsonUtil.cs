using System;
using log4net;
using Newtonsoft.Json;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// JSON over Newtonsoft.Json: public fields and properties, or only the [DataMember] members of
    /// [DataContract] types.
    /// </summary>
    public static class JsonUtil
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JsonUtil));

        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Returns null when the text is empty or does not parse as the type.
        /// </summary>
        public static object toObject(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                return JsonConvert.DeserializeObject(json, type);
            }
            catch (Exception e)
            {
                log.Warn("toObject " + type + " fails: " + e.Message);
                return null;
            }
        }
    }
}
