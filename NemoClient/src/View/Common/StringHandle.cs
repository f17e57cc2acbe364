/*
 * Static text helpers for display. One extracts the value that follows a marker up to the next
 * "&". The other decodes Base64 text, falling back to the input unchanged.
 */
using System;

namespace NemoClient.View.Common
{
    /// <summary>
    /// 负责各个UI控件显示的时候的一些文本处理，为方便后面可能出现的特殊需求，
    /// 在这个统一处理。
    /// </summary>
    internal class StringHandle
    {
        /// <summary>
        ///依次截取字符窜的内容。
        /// </summary>
        /// <param name="src">源字符串</param>
        /// <param name="filter">待查询的元素</param>
        /// <returns>除去前段无用的数据后的字符串，如果没有找到特定值，则返回为空的字符串</returns>
        public static string AnalysisCommon(string src, string filter)
        {
            // Only the first occurrence of filter is used. For example, with src
            // "a=1&name=bob&x=2" and filter "name=", the tail "bob&x=2" is cut at "&" to give
            // "bob". If filter is not found, the result is empty.
            string desStr = string.Empty;
            int filterLen = filter.Length;
            int desStrIndex = src.IndexOf(filter);
            if (desStrIndex != -1)
            {
                desStr = src.Substring(desStrIndex + filterLen);
                int ampIndex = desStr.IndexOf("&");
                if (ampIndex != -1)
                    desStr = desStr.Substring(0, ampIndex);
            }

            return desStr;
        }

        /// <summary>
        /// 对于从NRS端传过来的存储于字符串中的Base64编码格式，都用该方法进行处理
        /// </summary>
        /// <param name="encoding">编码类型：UTF8/Unicode/ASCII</param>
        /// <param name="base64">需要被转换的Base64编码的字符串</param>
        /// <returns>自然语言的字符串</returns>
        public static string DecodeBase64(System.Text.Encoding encoding, string base64)
        {
            string decoded = string.Empty;

            // Any failure, such as invalid Base64 or bytes the encoding rejects, returns the input
            // string unchanged instead of throwing.
            try
            {
                byte[] bytes = Convert.FromBase64String(base64);
                decoded = encoding.GetString(bytes);
            }
            catch
            {
                decoded = base64;
            }
            return decoded;
        }
    }
}
