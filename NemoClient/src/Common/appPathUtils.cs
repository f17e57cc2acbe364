/*
 * Builds a per-user data folder path and hands out that folder and its portrait and log
 * subfolders. The path is made from the roaming application-data folder, the entry assembly's
 * company name and the entry assembly's name. It is computed once, when the type is first used.
 */
using System;
using System.Reflection;

namespace NemoClient.Common
{
    public class AppPathUtils
    {
        private const String DevPostfix = "Dev";

        private const String portraitPath = "portrait";

        private const String logPath = "log";

        /// <summary>
        /// Set once at type initialization, so every getter builds on the same string. Example:
        /// ApplicationData\&lt;Company&gt;\&lt;AssemblyName&gt;. The folders are only named here,
        /// not created.
        /// </summary>
        private static string gUserAppDataPath = GetUserAppDataPath();

        private static String GetUserAppDataPath()
        {
            String userAppDataPath = String.Empty;

            Assembly currentEntryAssembly = Assembly.GetEntryAssembly();
            object[] attributes;
            attributes = currentEntryAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

            // The first company attribute is read without a length check, so the entry assembly
            // must declare one.
            AssemblyCompanyAttribute attribute = (AssemblyCompanyAttribute)attributes[0];          
            userAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            userAppDataPath = userAppDataPath + "\\" + attribute.Company;
            userAppDataPath = userAppDataPath + "\\" + currentEntryAssembly.GetName().Name.ToString();
            
            return userAppDataPath;
        }

        //获取清洗客户端保存文件目录
        public static string GetAppDataPath()
        {
            return gUserAppDataPath;
        }

        //获取头像下载目录
        public static string GetPortraitDir()
        {           
            return gUserAppDataPath + "\\portrait";
        }

        public static string GetLogDir()
        {
            return gUserAppDataPath + "\\log";
        }
    }
}
