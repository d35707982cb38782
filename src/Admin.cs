/*
 * Serves a password-protected admin page. A query-string value picks the action, and every literal
 * (HTML fragments, keys and file paths) is fetched by numeric id through GetString. Page_Load lets
 * the two login actions through without a session check; any other action runs only when the
 * session value matches the token that Login_save stored with Setxml.Stexml. Settings live in the
 * file named by Path and are read back with Setxml.Getxmlname. Item records live in a second XML
 * file, which Own hands to the list, add, edit and delete handlers; each handler loads, changes
 * and saves the whole file per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.IO;
using Newtonsoft.Json;
using Ixlevia.Pagination._Common;
using System.Xml.Linq;
using System.Text;

namespace Ixlevia.Pagination
{
    /// <summary>
    /// Each action method writes a full response on its own: Tong.WriteHeader, then a StringBuilder
    /// of fragments sent with Response.Write, then Tong.WriteFooter.
    /// </summary>
    public class Admin : System.Web.UI.Page
    {
        /// <summary>
        /// Settings file that Login_save, Template and Setpwd pass to Setxml.Stexml. GetString can
        /// be called in this field initializer because it is static.
        /// </summary>
        protected string Path = GetString(6882);

        /// <summary>
        /// Routes one request. The query value with key 10 names the action, and anything not
        /// recognised falls through to Index.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Read before dispatch, so the session check below compares against the token most
            // recently stored by Login_save.
            string token = Setxml.Getxmlname(GetString(0));
            string c = Request.QueryString[GetString(10)];

            // The login form and its submit handler return here, before the session check, so a
            // visitor without a session can still sign in.
            if (c == GetString(18))
            {
                Login();
                return;
            }
            if (c == GetString(32))
            {
                Login_save();
                return;
            }

            string url = HttpContext.Current.Request.Url.AbsolutePath;

            // A missing session value and a value that differs from the stored token both redirect
            // to the same URL. Only one token is stored, so signing in from a new session makes
            // older sessions fail this test. Passing true to Response.Redirect ends the response,
            // so no action below runs.
            if (Session[GetString(56)] == null)
            {
                Response.Redirect(url + GetString(70), true);
            }
            else if (Session[GetString(56)].ToString() != token)
            {
                Response.Redirect(url + GetString(70), true);
            }
            else if (c == GetString(104))
            {
                // Which method runs depends only on c. Values are compared by exact string
                // equality, so case matters.
                Own();
            }
            else if (c == GetString(170))
            {
                Setup();
            }
            else if (c == GetString(114))
            {
                Css();
            }
            else if (c == GetString(92))
            {
                Help();
            }
            else if (c == GetString(160))
            {
                Logout();
            }
            else if (c == GetString(124))
            {
                Template();
            }
            else if (c == GetString(144))
            {
                Setpwd();
            }
            else
            {
                Index();
            }
        }
        /// <summary>
        /// Renders the sign-in form from fixed fragments; Login_save handles its post.
        /// </summary>
        protected void Login()
        {
            Tong.WriteHeader(GetString(184));
            StringBuilder html = new StringBuilder();
            html.Append(GetString(196));
            html.Append(GetString(314));
            html.Append(GetString(332));
            html.Append(GetString(344));
            html.Append(GetString(374));
            html.Append(GetString(504));
            html.Append(GetString(332));
            html.Append(GetString(518));
            html.Append(GetString(548));
            html.Append(GetString(504));
            html.Append(GetString(332));
            html.Append(GetString(684));
            html.Append(GetString(504));
            html.Append(GetString(828));
            html.Append(GetString(846));

            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Checks the posted name and then the password, and reports only the first failure, so an
        /// empty name hides any problem with the password.
        /// </summary>
        protected void Login_save()
        {
            Tong.WriteHeader(GetString(184));
            StringBuilder html = new StringBuilder();
            string user = Request.Form[GetString(866)];
            string password = Request.Form[GetString(878)];

            if (string.IsNullOrEmpty(user))
            {
                html.Append(GetString(888));
            }
            else if (string.IsNullOrEmpty(password))
            {
                html.Append(GetString(970));
            }
            else
            {
                // The stored name is compared as plain text. The stored password value is compared
                // with Tong.ComputeMd5(16, password), so the settings file holds only that
                // computed value, not the typed password.
                string savedUser = Setxml.Getxmlname(GetString(1052));
                string savedPassword = Setxml.Getxmlname(GetString(1064));

                if (user != savedUser)
                {
                    html.Append(GetString(1084));
                }
                else if (savedPassword != Tong.ComputeMd5(16, password))
                {
                    html.Append(GetString(1164));
                }
                else
                {
                    html.Append(GetString(1244));
                    // A fresh token built from the current tick count. The same value goes into
                    // the session and, through Tong.Jia, into the settings entry that Page_Load
                    // reads; that shared value is what ties the two together on later requests.
                    string token = Tong.ComputeMd5(16, DateTime.Now.Ticks.ToString());
                    Session[GetString(56)] = token;
                    XmlItem item = new XmlItem();
                    item.Name = GetString(0);
                    item.Content = Tong.Jia(token);
                    Setxml.Stexml(item, Path);
                }
            }

            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Dashboard page. It pulls one value from the file with id 1530 (written by Setup) and the
        /// stored user name into fixed HTML.
        /// </summary>
        protected void Index()
        {
            Tong.WriteHeader(GetString(184));
            StringBuilder html = new StringBuilder();
            html.Append(GetString(1330));
            html.Append(GetString(1438) + Setxml.Getxmlname(GetString(1530), GetString(866)) + GetString(1558));
            html.Append(GetString(1588));
            html.Append(GetString(1686));
            html.Append(GetString(1714) + Setxml.Getxmlname(GetString(1052)) + GetString(1724));
            html.Append(GetString(1746));
            html.Append(GetString(1810));
            html.Append(GetString(1882));
            html.Append(GetString(2074));
            html.Append(GetString(2260));
            html.Append(GetString(2438));
            html.Append(GetString(2502));
            html.Append(GetString(2624));
            html.Append(GetString(2750));

            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Edits one text file on disk, mapped from the path with id 2838. If the query value with
        /// key 2800 equals that same string, the posted text is saved; otherwise the editor is
        /// shown.
        /// </summary>
        protected void Css()
        {
            string save = Request.QueryString[GetString(2800)];

            if (save == GetString(2800))
            {
                Tong.WriteHeader(GetString(2808));
                StringBuilder html = new StringBuilder();
                string content = Request.Form[GetString(2820)];
                string file = Server.MapPath(GetString(2838));
                // Overwrites the whole file with the posted text; there is no merge with the old
                // contents.
                File.WriteAllText(file, content);
                html.Append(GetString(2862));
                html.Append(GetString(2750));
                html.Append(GetString(2874));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            else
            {
                Tong.WriteHeader(GetString(2808));
                StringBuilder html = new StringBuilder();
                string file = Server.MapPath(GetString(2838));
                string css;
                // A missing file is shown as an empty editor rather than raising an error, so the
                // first save creates it.
                if (File.Exists(file))
                {
                    css = File.ReadAllText(file);
                }
                else
                {
                    css = "";
                }
                // These four writes go straight to the response, so they appear before the html
                // builder's contents, which are written after them.
                Response.Write(GetString(3008));
                Response.Write(GetString(3124) + css + GetString(3272));
                Response.Write(GetString(3308));
                Response.Write(GetString(828));
                html.Append(GetString(2750));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            Tong.WriteFooter();
        }
        /// <summary>
        /// Edits a single named entry in the settings file. The entry name comes from the query
        /// string, and the same save flag as Css chooses between storing and showing.
        /// </summary>
        protected void Template()
        {
            string name = Request.QueryString[GetString(3440)];
            string save = Request.QueryString[GetString(2800)];

            if (save == GetString(2800))
            {
                Tong.WriteHeader(GetString(3452));
                StringBuilder html = new StringBuilder();
                string content = Request.Form[GetString(2820)];

                XmlItem item = new XmlItem();
                // The entry name is taken directly from the query string. The content passes
                // through Tong.Jia before storage, the same way Login_save stores its token.
                item.Name = name;
                item.Content = Tong.Jia(content);
                Setxml.Stexml(item, Path);

                html.Append(GetString(2862));
                html.Append(GetString(2750));
                html.Append(GetString(3464) + Server.HtmlEncode(name) + GetString(3522));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            else
            {
                Tong.WriteHeader(GetString(3452));
                StringBuilder html = new StringBuilder();
                // Read back with Setxml.Getxmlname, the same call Page_Load uses to fetch the
                // token.
                string content = Setxml.Getxmlname(name);
                html.Append(GetString(3560) + Server.HtmlEncode(name) + GetString(3694));
                html.Append(GetString(3702) + content + GetString(3272));
                html.Append(GetString(3308));
                html.Append(GetString(828));
                html.Append(GetString(3846));
                html.Append(GetString(3860));
                // These three strings are HTML-encoded, so any markup they hold is displayed as
                // text rather than parsed.
                html.Append(Server.HtmlEncode(GetString(3936)) + GetString(3846));
                html.Append(Server.HtmlEncode(GetString(3968)) + GetString(3846));
                html.Append(Server.HtmlEncode(GetString(4064)) + GetString(3846));
                html.Append(GetString(2750));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            Tong.WriteFooter();
        }
        /// <summary>
        /// Sub-router for the item file with id 4098. Setxml.SiShouChunZai is called on that file
        /// before any sub-action. The query value with key 4130 picks add form, add, delete
        /// confirm, delete, edit form or save, and anything else shows the list.
        /// </summary>
        protected void Own()
        {
            string file = GetString(4098);
            Setxml.SiShouChunZai(file);

            string c = Request.QueryString[GetString(4130)];

            if (c == GetString(4144))
            {
                ShowAddForm();
            }
            else if (c == GetString(4154))
            {
                AddItem(file);
            }
            else if (c == GetString(4174))
            {
                ConfirmDelete();
            }
            else if (c == GetString(4188))
            {
                DeleteItem(file);
            }
            else if (c == GetString(4212))
            {
                ShowEditForm(file);
            }
            else if (c == GetString(4224))
            {
                SaveItem(file);
            }
            else
            {
                ListItems(file);
            }
        }
        /// <summary>
        /// Static help page built only from fixed fragments.
        /// </summary>
        protected void Help()
        {
            StringBuilder html = new StringBuilder();
            Tong.WriteHeader(GetString(4246));
            html.Append(GetString(4258));
            html.Append(GetString(4294));
            html.Append(GetString(4326));
            html.Append(GetString(4358));
            html.Append(GetString(4390));
            html.Append(GetString(4424));
            html.Append(GetString(4456));
            html.Append(GetString(4506));
            html.Append(GetString(4546));
            html.Append(GetString(4586));
            html.Append(GetString(4626));
            html.Append(GetString(4666));
            html.Append(GetString(4702));
            html.Append(GetString(4770));
            html.Append(GetString(4798));
            html.Append(GetString(4862));
            html.Append(GetString(2750));
            html.Append(GetString(4916));
            html.Append(GetString(5004));
            html.Append(GetString(5060));
            html.Append(GetString(5124));
            html.Append(GetString(5182));
            html.Append(GetString(5240));
            html.Append(GetString(2750));
            html.Append(GetString(2944));

            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Two-step sign-out: the first request shows a confirmation, and only a request carrying
        /// the save flag clears the session value.
        /// </summary>
        protected void Logout()
        {
            string save = Request.QueryString[GetString(2800)];
            Tong.WriteHeader(GetString(5296));

            if (save == GetString(2800))
            {
                // Clearing the session entry is enough for Page_Load to redirect this browser on
                // its next request. The stored token in the settings file is left in place.
                Session[GetString(56)] = null;
                StringBuilder html = new StringBuilder();
                html.Append(GetString(5308));
                html.Append(GetString(2750));
                html.Append(GetString(5332));
                Response.Write(html.ToString());
            }
            else
            {
                StringBuilder html = new StringBuilder();
                html.Append(GetString(5406));
                html.Append(GetString(5438));
                html.Append(GetString(2750));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            Tong.WriteFooter();
        }
        /// <summary>
        /// Changes the login name and password. The form is shown unless the save flag is present.
        /// </summary>
        protected void Setpwd()
        {
            string save = Request.QueryString[GetString(2800)];

            if (save == GetString(2800))
            {
                Tong.WriteHeader(GetString(5516));
                StringBuilder html = new StringBuilder();
                string user = Request.Form[GetString(866)];
                string password = Request.Form[GetString(878)];
                string newUser = Request.Form[GetString(5528)];
                string newPassword = Request.Form[GetString(5546)];
                string confirm = Request.Form[GetString(5562)];

                // Checks run in a fixed order: first that no field is empty, then that the new
                // password equals its confirmation, then the current name and password against the
                // stored ones. Only the first failing check is reported.
                if (string.IsNullOrEmpty(user))
                {
                    html.Append(GetString(5580));
                }
                else if (string.IsNullOrEmpty(password))
                {
                    html.Append(GetString(5598));
                }
                else if (string.IsNullOrEmpty(newUser))
                {
                    html.Append(GetString(5616));
                }
                else if (string.IsNullOrEmpty(newPassword))
                {
                    html.Append(GetString(5634));
                }
                else if (string.IsNullOrEmpty(confirm))
                {
                    html.Append(GetString(5652));
                }
                else if (newPassword != confirm)
                {
                    html.Append(GetString(5672));
                }
                else if (Setxml.Getxmlname(GetString(1052)) != user)
                {
                    html.Append(GetString(5690));
                }
                else if (Setxml.Getxmlname(GetString(1064)) != Tong.ComputeMd5(16, password))
                {
                    html.Append(GetString(5718));
                }
                else
                {
                    // On success, three values are built into a JSON array: the new name, the
                    // Tong.ComputeMd5(16, ...) value of the new password, and a new token, each
                    // passed through Tong.Jia. Json.NET turns the array into XmlItem objects, and
                    // all three are written to Path in one Stexml call.
                    string token = Tong.ComputeMd5(16, DateTime.Now.Ticks.ToString());
                    StringBuilder json = new StringBuilder();
                    json.Append(GetString(5734));
                    json.Append(GetString(5740) + Tong.Jia(newUser) + GetString(5796));
                    json.Append(GetString(5806) + Tong.Jia(Tong.ComputeMd5(16, newPassword)) + GetString(5796));
                    json.Append(GetString(5870) + Tong.Jia(token) + GetString(5924));
                    json.Append(GetString(5932));
                    List<XmlItem> items = JsonConvert.DeserializeObject<List<XmlItem>>(json.ToString());
                    Setxml.Stexml(items, Path);
                    // The session is cleared so this browser must sign in again with the new
                    // credentials.
                    Session[GetString(56)] = null;
                    html.Append(GetString(2862));
                }

                html.Append(GetString(2750));
                html.Append(GetString(5938));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            else
            {
                Tong.WriteHeader(GetString(5516));
                StringBuilder html = new StringBuilder();
                html.Append(GetString(6014));
                html.Append(GetString(6136));
                html.Append(GetString(6244));
                html.Append(GetString(6350));
                html.Append(GetString(6464));
                html.Append(GetString(6576));
                html.Append(GetString(6690));
                html.Append(GetString(828));
                html.Append(GetString(2750));
                html.Append(GetString(2944));
                Response.Write(html.ToString());
            }
            Tong.WriteFooter();
        }
        /// <summary>
        /// Saves one posted form value (form key 866) into the file with id 1530, the same file
        /// Index reads from; Setxml.SiShouChunZai is called on that file first. Unlike the other
        /// editors this action has no save flag, so every request for it writes.
        /// </summary>
        protected void Setup()
        {
            Tong.WriteHeader(GetString(6792));
            StringBuilder html = new StringBuilder();
            string file = GetString(1530);
            Setxml.SiShouChunZai(file);

            StringBuilder json = new StringBuilder();
            json.Append(GetString(5734));
            // The value passes through Tong.Jia before it is placed between the fixed JSON
            // fragments.
            json.Append(GetString(6804) + Tong.Jia(Request.Form[GetString(866)]) + GetString(5924));
            json.Append(GetString(5932));
            List<XmlItem> items = JsonConvert.DeserializeObject<List<XmlItem>>(json.ToString());
            Setxml.Stexml(items, file);

            html.Append(GetString(6860));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }

        /// <summary>
        /// Lists one page of items, starting from the last appended. Each row carries links built
        /// from the item's id attribute, and Tong.QPage adds a pager.
        /// </summary>
        private void ListItems(string file)
        {
            Tong.WriteHeader(GetString(6912));
            StringBuilder html = new StringBuilder();
            html.Append(GetString(6924));

            int page;
            // A missing or non-numeric page number becomes 1.
            if (!int.TryParse(Request.QueryString[GetString(7044)], out page))
            {
                page = 1;
            }
            int number = 0;

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver set, XmlDocument does not fetch external DTDs or entities while
            // loading.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(HttpContext.Current.Server.MapPath(file));
            XmlNode root = xmlDocument.SelectSingleNode(GetString(7056));
            XmlNodeList nodes = root.ChildNodes;

            if (nodes.Count > 0)
            {
                // Pages count backwards from the end of the child list, because AddItem appends.
                // Example with 25 items and Tong.Tiao of 10: page 1 gives start 24 and end 15;
                // page 2 gives 14 and 5; page 3 gives 4 and 0, showing five items; page 4 gives
                // start -6, which takes the message branch.
                int start = page;
                if (start > 1)
                {
                    start = (start - 1) * Tong.Tiao + 1;
                }
                else
                {
                    // Page 0 or a negative page also lands here and shows the same rows as page 1.
                    start = 1;
                }
                // Turns the 1-based position counted from the newest item into a 0-based index
                // counted from the start of the list.
                start = nodes.Count - start;

                int end;
                // end is clamped at 0 so the last page stops at the first child instead of
                // indexing below it.
                if (start + 1 - Tong.Tiao > 0)
                {
                    end = start + 1 - Tong.Tiao;
                }
                else
                {
                    end = 0;
                }

                if (start >= 0)
                {
                    for (int i = start; i >= end; i--)
                    {
                        // number restarts at 1 on every page, so the shown numbers are positions
                        // on the page, not item ids.
                        number++;
                        // Every child read here must carry the id attribute and a title child;
                        // otherwise this line or the next throws.
                        string id = nodes[i].Attributes[GetString(7072)].Value;
                        string title = nodes[i].SelectSingleNode(GetString(7080)).InnerText;
                        html.Append(number.ToString() + GetString(7094));
                        html.Append(GetString(7100) + id + GetString(7170));
                        // Titles are stored through Tong.Jia and read back through Tong.Jie before
                        // being shown.
                        html.Append(GetString(7190) + id + GetString(3694) + Tong.Jie(title) + GetString(7256));
                        html.Append(GetString(3846));
                    }
                }
                else
                {
                    html.Append(GetString(7268));
                }
            }
            else
            {
                html.Append(GetString(7292));
            }

            // The pager gets the total child count and the requested page, even when that page
            // lies past the end.
            html.Append(Tong.QPage(GetString(7314), nodes.Count, page));
            html.Append(GetString(2750));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Static add form; its post goes to AddItem.
        /// </summary>
        private void ShowAddForm()
        {
            Tong.WriteHeader(GetString(7334));
            StringBuilder html = new StringBuilder();
            html.Append(GetString(7346));
            html.Append(GetString(7480));
            html.Append(GetString(7670));
            html.Append(GetString(7842));
            html.Append(GetString(828));
            html.Append(GetString(3846));
            html.Append(GetString(2750));
            html.Append(GetString(7944));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Appends a new item element with an id attribute, a title child and a content child, with
        /// both texts passed through Tong.Jia, then saves the whole file.
        /// </summary>
        private void AddItem(string file)
        {
            string title = Request.Form[GetString(7080)];
            string content = Request.Form[GetString(2820)];
            Tong.WriteHeader(GetString(7334));
            StringBuilder html = new StringBuilder();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(HttpContext.Current.Server.MapPath(file));
                XmlNode root = xmlDoc.SelectSingleNode(GetString(7056));

                XmlElement item = xmlDoc.CreateElement(GetString(8014));
                // The id comes from Setxml.Xid(file), which is called before this element is added
                // to the document.
                item.SetAttribute(GetString(7072), Setxml.Xid(file).ToString());

                XmlElement titleNode = xmlDoc.CreateElement(GetString(7080));
                titleNode.InnerText = Tong.Jia(title);
                item.AppendChild(titleNode);

                XmlElement contentNode = xmlDoc.CreateElement(GetString(2820));
                contentNode.InnerText = Tong.Jia(content);
                item.AppendChild(contentNode);

                // Appending at the end is what lets ListItems show the newest item first by
                // walking backwards.
                root.AppendChild(item);
                xmlDoc.Save(HttpContext.Current.Server.MapPath(file));
                html.Append(GetString(8026));
            }
            catch (Exception error)
            {
                // Any exception from loading, building or saving is shown by its message in place
                // of the success text.
                html.Append(error.Message + GetString(3846));
            }
            html.Append(GetString(2750));
            html.Append(GetString(8048));
            html.Append(GetString(7944));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Only shows a confirmation carrying the id; nothing changes until DeleteItem runs.
        /// </summary>
        private void ConfirmDelete()
        {
            int id;
            // A missing or non-numeric id becomes 0; DeleteItem, ShowEditForm and SaveItem parse
            // the id the same way.
            if (!int.TryParse(Request.QueryString[GetString(7072)], out id))
            {
                id = 0;
            }
            Tong.WriteHeader(GetString(8138));
            StringBuilder html = new StringBuilder();
            html.Append(GetString(8150));
            html.Append(GetString(8180));
            html.Append(GetString(8210) + id.ToString() + GetString(8290));
            html.Append(GetString(8326));
            html.Append(GetString(2750));
            html.Append(GetString(7944));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Removes the one item whose id attribute equals the requested id, using LINQ to XML
        /// instead of XmlDocument.
        /// </summary>
        private void DeleteItem(string file)
        {
            int id;
            if (!int.TryParse(Request.QueryString[GetString(7072)], out id))
            {
                id = 0;
            }
            Tong.WriteHeader(GetString(8138));
            StringBuilder html = new StringBuilder();
            try
            {
                XDocument xml = XDocument.Load(HttpContext.Current.Server.MapPath(file));
                XElement root = xml.Root;
                // Single throws when no item or more than one item matches, and a matching-named
                // element without the id attribute also throws. In every such case Remove and Save
                // are never reached, and the catch shows the message.
                XElement node = root.Elements(GetString(8014)).Where(x => x.Attribute(GetString(7072)).Value == id.ToString()).Single();
                node.Remove();
                xml.Save(HttpContext.Current.Server.MapPath(file));
                html.Append(GetString(8396));
            }
            catch (Exception error)
            {
                html.Append(error.Message + GetString(3846));
            }
            html.Append(GetString(2750));
            html.Append(GetString(7944));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Loads the item with the requested id into an edit form, decoding title and content with
        /// Tong.Jie.
        /// </summary>
        private void ShowEditForm(string file)
        {
            int id;
            if (!int.TryParse(Request.QueryString[GetString(7072)], out id))
            {
                id = 0;
            }
            Tong.WriteHeader(GetString(8418));
            StringBuilder html = new StringBuilder();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Server.MapPath(file));
                // The XPath is built from two fixed fragments around the parsed integer, so the
                // inserted text is only digits, possibly with a leading minus sign.
                XmlNode node = xmlDoc.SelectSingleNode(GetString(8430) + id.ToString() + GetString(8470));
                string title = "";
                string content = "";
                if (node != null)
                {
                    title = Tong.Jie(node.SelectSingleNode(GetString(7080)).InnerText);
                    content = Tong.Jie(node.SelectSingleNode(GetString(2820)).InnerText);
                }
                else
                {
                    // When no item matches, both fields get the same fixed text instead of
                    // failing, so the form still renders.
                    title = GetString(8478);
                    content = GetString(8478);
                }
                html.Append(GetString(8492) + id.ToString() + GetString(3694));
                html.Append(GetString(8632) + title + GetString(8768));
                html.Append(GetString(8826) + content + GetString(3272));
                html.Append(GetString(8966));
                html.Append(GetString(1686));
                html.Append(GetString(9068) + id.ToString() + GetString(9130) + title + GetString(9136));
            }
            catch (Exception error)
            {
                html.Append(error.Message + GetString(3846));
            }
            html.Append(GetString(2750));
            html.Append(GetString(7944));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }
        /// <summary>
        /// Writes the posted title and content, through Tong.Jia, into the item found by the same
        /// XPath as ShowEditForm, then saves the whole file.
        /// </summary>
        private void SaveItem(string file)
        {
            string title = Request.Form[GetString(7080)];
            string content = Request.Form[GetString(2820)];
            int id;
            if (!int.TryParse(Request.QueryString[GetString(7072)], out id))
            {
                id = 0;
            }
            Tong.WriteHeader(GetString(8418));
            StringBuilder html = new StringBuilder();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(HttpContext.Current.Server.MapPath(file));
                // If no item matches, node is null and the next line throws; the catch shows the
                // message and the file is not saved.
                XmlNode node = xmlDoc.SelectSingleNode(GetString(8430) + id.ToString() + GetString(8470));
                node.SelectSingleNode(GetString(7080)).InnerText = Tong.Jia(title);
                node.SelectSingleNode(GetString(2820)).InnerText = Tong.Jia(content);
                xmlDoc.Save(HttpContext.Current.Server.MapPath(file));
                html.Append(GetString(6860));
            }
            catch (Exception error)
            {
                html.Append(error.Message + GetString(3846));
            }
            html.Append(GetString(2750));
            html.Append(GetString(9162) + id.ToString() + GetString(9228));
            html.Append(GetString(7944));
            html.Append(GetString(2944));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }

        /// <summary>
        /// Every literal in this class comes from passing its integer id here to
        /// BootstrapHost.ResourceLocator.GetString. The same id is reused wherever the same text is
        /// needed, such as 2750 and 2944 near the end of most pages.
        /// </summary>
        private static string GetString(int id)
        {
            return BootstrapHost.ResourceLocator.GetString(id);
        }
    }
}
