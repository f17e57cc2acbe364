/*
 * Holds frame rates and resolutions for pvtx and pvrx, plus a pvtx encoder group list that starts
 * empty rather than null.
 */
namespace VellaLix.Module.RestAPI
{
    using System.Collections.Generic;

    /// <summary>
    /// 视频会议配置类
    /// </summary>
    public class MediaConfigs
    {
        public int pvtxFrameRate;
        public int pvrxFrameRate;
        public string pvtxResolution;
        public string pvrxResolution;
        public List<string> pvtxEncoderGroups = new List<string>();        
    }
}
