using System;
using System.Configuration;
using System.Text;

namespace Ixlevia.Pagination._Common
{
    public partial class Tong
    {
        /// <summary>
        /// Encodes a value that the site stores: Base64 of its UTF-8 bytes.
        /// </summary>
        public static string Jia(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str ?? ""));
        }

        /// <summary>
        /// Reads back a value stored by Jia.
        /// </summary>
        public static string Jie(string str)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }

        public static string QQ()
        {
            return ConfigurationManager.AppSettings["QQ"];
        }
    }
}
