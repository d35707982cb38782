/*
 * Reads and writes a flat XML settings store: a root "settings" element holding "setting" elements
 * keyed by a "name" attribute, each carrying a "content" attribute. The writers load the whole
 * file from a server-mapped path, add or update entries and save it back. The readers look up one
 * entry by name, pass its content through Tong.Jie and turn backslashes into forward slashes.
 * SiShouChunZai creates an empty store when the file is missing, so it has to run before Stexml or
 * Xid can load that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Ixlevia.Pagination._Common
{
    /// <summary>
    /// Summary description for Setxml
    /// </summary>
    public class Setxml
    {

        public static string XMLForm(string str)
        {
            // Returns null when the cookie is absent; otherwise the cookie value goes through
            // Tong.Jia before it is returned.
            if (HttpContext.Current.Request.Cookies[str] != null)
            {


                string Sites = Tong.Jia(HttpContext.Current.Request.Cookies[str].Value);
                return Sites;
            }
            else
            {
                return null;
            }
        }

        /**
         *编辑xml文件属性
         **/
        public static void Stexml(List<XmlItem> xmlmos, string str)
        {
            

            XmlDocument doc = new XmlDocument();
            doc.Load(HttpContext.Current.Server.MapPath(str));

            XmlNodeList list = doc.SelectSingleNode("settings").ChildNodes;
            foreach (XmlItem xmlmo in xmlmos)
            {
                // The name lookup only decides between appending and updating. When a match
                // exists, the loop below updates every child with that name, so duplicate names
                // all get the new content.
                XmlNode e = doc.SelectSingleNode("settings/setting[@name='" + xmlmo.Name + "']");
                if (e == null)
                {
                    XmlNode root = doc.SelectSingleNode("settings");
                    XmlElement elemy = doc.CreateElement("setting");
                    elemy.SetAttribute("name", xmlmo.Name);
                    elemy.SetAttribute("content", xmlmo.Content);
                    // New entries always go after the current last child, which is the order Xid
                    // depends on.
                    root.InsertAfter(elemy, root.LastChild);
                }
                else if (list != null)
                {
                    foreach (XmlNode node in list)
                    {
                        XmlElement xe1 = (XmlElement)node;
                        if (xe1.GetAttribute("name") == xmlmo.Name)
                        {
                            xe1.SetAttribute("content", xmlmo.Content);
                        }
                    }
                }

            }
            // Saving happens once after all items are applied, so an exception inside the loop
            // leaves the file on disk unchanged.
            doc.Save(HttpContext.Current.Server.MapPath(str));
          

        }
        /**
         *编辑xml文件属性
         **/
        public static void Stexml(XmlItem xmlmo, string str)
        {


            XmlDocument doc = new XmlDocument();
            doc.Load(HttpContext.Current.Server.MapPath(str));
            XmlNodeList list = doc.SelectSingleNode("settings").ChildNodes;

            // This single-item form works the same way as the list overload, but it has no null
            // check on the child list.
            XmlNode e = doc.SelectSingleNode("settings/setting[@name='" + xmlmo.Name + "']");
            if (e == null)
            {
                XmlNode root = doc.SelectSingleNode("settings");
                XmlElement elemy = doc.CreateElement("setting");
                elemy.SetAttribute("name", xmlmo.Name);
                elemy.SetAttribute("content", xmlmo.Content);
                root.InsertAfter(elemy, root.LastChild);
            }
            else
            {
                foreach (XmlNode node in list)
                {
                    XmlElement xe1 = (XmlElement)node;
                    if (xe1.GetAttribute("name") == xmlmo.Name)
                    {
                        xe1.SetAttribute("content", xmlmo.Content);
                    }
                }

            }
            doc.Save(HttpContext.Current.Server.MapPath(str));
           

        }

        /**
       *   生产缓存文件
      **/
            public static void SiShouChunZai(string str)
        {
            // An existing file is never overwritten, so the call is safe to repeat before every
            // write.
            bool b = File.Exists(HttpContext.Current.Server.MapPath(str));
            if (b)
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            XmlNode prolog = doc.CreateNode(GetString(10938), GetString(10948), null);
            doc.AppendChild(prolog);
            // The root has no namespace, which keeps the plain "settings/setting" XPath used by
            // the other methods matching.
            XmlElement root = doc.CreateElement("", "settings", "");
            XmlText text = doc.CreateTextNode("");
            root.AppendChild(text);
            doc.AppendChild(root);
            doc.Save(HttpContext.Current.Server.MapPath(str));
        }


        public static string Getxmlname(string Name)
        {
            string str = "";
            XmlDocument doc = new XmlDocument();
            doc.Load(Tong.MapPath(GetString(6882)));
            XmlNode node = doc.SelectSingleNode("settings/setting[@name='" + Name + "']");
            if (node != null)
            {
                // When no entry matches, str stays empty and that empty string is still passed
                // through Tong.Jie.
                str = node.Attributes.GetNamedItem("content").Value;
            }
            return Tong.Jie(str).Replace("\\", "/");

        }

        /// <summary>
        /// Builds the next id from the last child's attribute, not from the largest value in the
        /// file. For example, if the last entry holds 7, the result is 8. Any failure (missing
        /// file, no children, a non-numeric value) leaves last at 0, so the result is 1.
        /// </summary>
        public static int Xid(string str)
        {
            int last = 0, nid = 0;
            XmlNodeList list = null;
            XmlDocument doc;
            try
            {
                doc = new XmlDocument();
                doc.Load(HttpContext.Current.Server.MapPath(str));
                XmlNode root = doc.SelectSingleNode("settings");
                list = root.ChildNodes;
                last = Convert.ToInt32(list[list.Count - 1].Attributes.GetNamedItem(GetString(7072)).Value);
            }
            catch
            {
            }
            nid = last + 1;
            return nid;

        }

        public static string Getxmlname(string str, string Name)
        {
            // Unlike the one-argument overload, load or lookup errors are swallowed here. A
            // missing entry returns "" without calling Tong.Jie.
            string content = "";
            try
            {
                XmlDocument doc = new XmlDocument();

                doc.Load(Tong.MapPath(str));
                XmlNode node = doc.SelectSingleNode("settings/setting[@name='" + Name + "']");
                if (node != null)
                {
                    content = Tong.Jie(node.Attributes.GetNamedItem("content").Value).Replace("\\", "/");
                }
            }
            catch
            { }
            return content;
        }

        /// <summary>
        /// Takes an already loaded document, so a caller can make several lookups without reading
        /// the file again.
        /// </summary>
        public static string Getxmlnames(XmlDocument doc, string Name)
        {
            string _str = "";
            XmlNode node = doc.SelectSingleNode("settings/setting[@name='" + Name + "']");
            if (node != null)
            {
                _str = node.Attributes.GetNamedItem("content").Value;
            }
            return Tong.Jie(_str).Replace("\\", "/");
        }

        /// <summary>
        /// Resolves numeric ids to strings through BootstrapHost.ResourceLocator; the XML
        /// declaration, the default file path and the id attribute name all come from here.
        /// </summary>
        private static string GetString(int id)
        {
            return BootstrapHost.ResourceLocator.GetString(id);
        }
    }



}
