/*
 * Maps whiteboard command JSON onto data-contract classes and provides helpers that read the
 * command type and start/stop payloads. Every member is optional, so absent fields keep 0 or null.
 * ParseCommandType reads only the type field, while ConverterToStartOrStopData reads the full
 * start/stop shape. The size helpers read a WIDTHxHEIGHT prop and fall back to 1280x720.
 */
using System;
using System.Runtime.Serialization;
using VellaLix.Utils.Common;

// JSON <--> .net object mapping: https://dotnetfiddle.net/Widget/VfUhML


namespace VellaLix.Module.WebSocket
{
    // --------------------   command type 5/8   -------------------- 

    [DataContract]
    public class PageListData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public Page[] p { get; set; }
        [DataMember(IsRequired = false)]
        public int c { get; set; }

        /// <summary>
        /// Uses the first page whose prop splits on 'x' into two or more parts, e.g. "1920x1080"
        /// gives 1920 and 1080; pages with an empty prop or no 'x' are skipped. A part that fails
        /// TryParse becomes 0 instead of the default, and the search still stops at that page.
        /// </summary>
        public void GetSize(out int width, out int height)
        {
            width = 1280;
            height = 720;

            if (p != null)
            {
                foreach (Page page in p)
                {
                    if (!string.IsNullOrEmpty(page.prop))
                    {
                        string[] size = page.prop.Split('x');
                        if (size.Length >= 2)
                        {
                            int.TryParse(size[0], out width);
                            int.TryParse(size[1], out height);

                            return;
                        }
                    }
                }
            }
        }
    }


    [DataContract]
    public class Page
    {
        [DataMember(IsRequired = false)]
        public string url { get; set; }
        [DataMember(IsRequired = false)]
        public int media { get; set; }
        [DataMember(IsRequired = false)]
        public string prop { get; set; }
    }


    [DataContract]
    public class StartOrStopData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        /// <summary>
        /// Typed as object so any JSON value is accepted; any non-null value makes IsStart return
        /// true.
        /// </summary>
        [DataMember(IsRequired = false)]
        public object url { get; set; }
        [DataMember(IsRequired = false)]
        public int media { get; set; }
        [DataMember(IsRequired = false)]
        public string prop { get; set; }


        public bool IsStart()
        {
            bool isStart = false;
            if (url != null)
            {
                isStart = true;
            }

            return isStart;
        }

        public void InitializeAsStartData(string targetUrl, int mediaType)
        {
            this.type = 0;
            this.url = targetUrl;
            this.media = mediaType;

            this.prop = "";
        }

        public void InitializeAsStartData(string targetUrl, int mediaType, string detailProp)
        {
            this.type = 0;
            this.url = targetUrl;
            this.media = mediaType;

            this.prop = detailProp;
        }

        /// <summary>
        /// Clears only type and url; media and prop keep their values.
        /// </summary>
        public void InitializeAsStopData()
        {
            this.type = 0;
            this.url = null;
        }

        /// <summary>
        /// True only when both parts parse. With "axb" the first TryParse fails, width becomes 0,
        /// height stays 720 and false is returned; without an 'x' both defaults stay.
        /// </summary>
        public bool GetSize(out int width, out int height)
        {
            bool isGotSize = false;

            width = 1280;
            height = 720;

            if (!string.IsNullOrEmpty(prop))
            {
                string[] size = prop.Split('x');
                if (size.Length >= 2)
                {
                    isGotSize = (int.TryParse(size[0], out width) && int.TryParse(size[1], out height));
                }
            }

            return isGotSize;
        }
    }


    // --------------------   --------------------   -------------------- 
    // --------------------   --------------------   -------------------- 


    [DataContract]
    public class CommandTypeMetaData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
    }



    public class WhiteboardJsonDataHelper
    {
        /// <summary>
        /// Deserializes only the type field; returns UNKNOWN when parsing yields null or the number
        /// is not a defined WhiteboardCommandType.
        /// </summary>
        public static WhiteboardCommandType ParseCommandType(string jsonStr)
        {
            WhiteboardCommandType type = WhiteboardCommandType.UNKNOWN;

            object obj = JsonUtil.toObject(jsonStr, typeof(CommandTypeMetaData));
            if (obj != null)
            {
                CommandTypeMetaData metaData = obj as CommandTypeMetaData;
                if (metaData != null && Enum.IsDefined(typeof(WhiteboardCommandType), metaData.type))
                {
                    type = (WhiteboardCommandType)Enum.ToObject(typeof(WhiteboardCommandType), metaData.type);
                }
            }

            return type;
        }

        /**
        ** only for command type 5
        **/
        public static StartOrStopData ConverterToStartOrStopData(string jsonStr)
        {
            // Null when JsonUtil.toObject returns null or an object of another type.
            StartOrStopData targetObj = null;

            object obj = JsonUtil.toObject(jsonStr, typeof(StartOrStopData));
            if (obj != null)
            {
                targetObj = obj as StartOrStopData;
            }

            return targetObj;
        }
    }
}
