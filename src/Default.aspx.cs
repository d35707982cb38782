/*
 * Serves each request to this page by picking one of six renderers from a query-string value: a
 * paged list, a single item with previous and next links, a keyword search, a table of twelve
 * fetched values, an item read from a local XML file, or the home page when nothing matches. Most
 * renderers fetch JSON text through Tong.FetchPage from a URL built on Tong.CaiJiUrl, turn it into
 * HTML in a StringBuilder, and fill placeholders in a template from Setxml.Getxmlname. Each
 * renderer then runs the filled template through Tong.ProcessContent and writes header, body and
 * footer in that order. Every literal key, URL piece and markup fragment comes from LookupString
 * by numeric id.
 */
using System;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixlevia.Pagination._Common;
namespace Ixlevia.Pagination
{
    public class ContentPage : System.Web.UI.Page
    {
        /// <summary>
        /// Set once per page instance from the lookup table when the page object is created.
        /// </summary>
        protected string Path = LookupString(6882);

        /// <summary>
        /// Checks the query-string value against five lookup strings in turn; the first match runs
        /// its renderer and returns, so at most one renderer writes output. Any other value,
        /// including a missing parameter, falls through to Index.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string pan = Request.QueryString[LookupString(10)];
            //列表
            if (pan == LookupString(9266)) { List(); return; }
            //查看页
            if (pan == LookupString(9278)) { View(); return; }
            //搜索栏目
            if (pan == LookupString(9290)) { Search(); return; }
            //显示bm表格栏目
            if (pan == LookupString(9306)) { BuildDetailTable(); return; }
            if (pan == LookupString(104)) { Own(); return; }
            //首页
            Index();
        }

        /// <summary>
        /// Shows one page of a fetched list; the item id and page number come from the query
        /// string.
        /// </summary>
        protected void List()
        {
            int p1; int p2;
            // A missing or non-numeric id becomes 0 and is still sent in the fetch URL.
            int id = int.TryParse(Request.QueryString[LookupString(9314)], out p1) ? p1 : 0;
            // A missing or non-numeric page number defaults to 1. Zero or negative values are not
            // rejected; with p = 0, last is 0, so no row matches and the list is empty.
            int p = int.TryParse(Request.QueryString[LookupString(7044)], out p2) ? p2 : 1;
            //读取内容返回结果给nrlb变量
            string nrlb = Tong.FetchPage(string.Concat(new string[] { Tong.CaiJiUrl, LookupString(9324), Tong.Type, LookupString(9368), id.ToString() }), LookupString(9382));
            string title = LookupString(9396);
            string pager = "";
            StringBuilder html = new StringBuilder();
            // When the fetched text equals lookup 9410, no parsing is tried and a fixed message
            // (lookup 9664) becomes the body.
            if (nrlb != LookupString(9410))
            {
                try
                {
                    JObject jarr = (JObject)JsonConvert.DeserializeObject(nrlb);
                    title = jarr[LookupString(7080)].ToString();
                    int total;
                    // A total that is not an integer counts as 0 for the pager rather than failing
                    // the page.
                    if (!int.TryParse(jarr[LookupString(9418)].ToString(), out total)) total = 0;
                    // The item array sits under its key as JSON text, so it is deserialized a
                    // second time.
                    JArray rpJsonArr = (JArray)JsonConvert.DeserializeObject(jarr[LookupString(9432)].ToString());
                    if (rpJsonArr.Count == 0)
                    {
                        html.Append(LookupString(9450));
                    }
                    else
                    {
                        int count = 0;
                        // The whole array is walked, but only items whose 1-based position lies in
                        // the page window are written. With Tong.Tiao = 10 and p = 2: last = 20,
                        // first = 11, number starts at 10, so items 11 to 20 appear numbered 11 to
                        // 20.
                        int last = p * Tong.Tiao;
                        int first = last - (Tong.Tiao - 1);
                        int number = (p - 1) * Tong.Tiao;
                        foreach (JToken item in rpJsonArr)
                        {
                            count++;
                            if (count >= first && count <= last)
                            {
                                number++;
                                html.Append(string.Concat(LookupString(9472), number.ToString(), LookupString(7094)));
                                html.Append(string.Concat(new string[] { LookupString(9484), item[LookupString(9546)].ToString(), LookupString(9554), id.ToString(), LookupString(9568), Tong.BaseUrl, LookupString(9582), item[LookupString(7080)].ToString(), LookupString(7256) }));
                                html.Append(LookupString(9590));
                            }
                        }
                    }
                    // The pager is built from the reported total, not from the array length, so
                    // both can differ.
                    pager = Tong.QPage(string.Concat(new string[] { LookupString(9614), id.ToString(), LookupString(9568), Tong.BaseUrl, LookupString(9658) }), total, p);
                }
                catch (Exception ex)
                {
                    // Any parse or cast failure, such as a missing key or a non-object root, puts
                    // the exception message into the page body instead of an error page.
                    html.Append(ex.Message);
                }
            }
            else
            {
                html.Append(LookupString(9664));
            }
            // Title, pager and body replace their placeholders in that order, and the result goes
            // through ProcessContent before output.
            string page = Tong.ProcessContent(Setxml.Getxmlname(LookupString(9690)).Replace(LookupString(9708), title).Replace(LookupString(9726), pager).Replace(LookupString(9740), html.ToString()));
            // The header is written before the page body and the footer after it, so this order
            // must be kept.
            Tong.WriteHeader(title);
            Response.Write(page);
            Tong.WriteFooter();
        }

        /// <summary>
        /// Shows one item and builds links to its neighbours; the fetch URL carries both the id and
        /// the page number.
        /// </summary>
        protected void View()
        {
            int p1; int p2;
            int id = int.TryParse(Request.QueryString[LookupString(7072)], out p1) ? p1 : 0;
            int p = int.TryParse(Request.QueryString[LookupString(9754)], out p2) ? p2 : 1;
            //读取内容返回结果给nrlb变量
            string nrlb = Tong.FetchPage(string.Concat(new string[] { Tong.CaiJiUrl, LookupString(9764), Tong.Type, LookupString(9814), id.ToString(), LookupString(9368), p.ToString() }), LookupString(9382));
            StringBuilder html = new StringBuilder();
            string title = LookupString(9826);
            string xiayiji = "";
            string shangyiji = "";
            if (nrlb != LookupString(9410))
            {
                try
                {
                    JObject jarr = (JObject)JsonConvert.DeserializeObject(nrlb);
                    title = jarr[LookupString(7080)].ToString();
                    // The body text is copied as-is from the JSON and followed by a fixed fragment
                    // (lookup 3846).
                    html.Append(string.Concat(jarr[LookupString(9432)].ToString(), LookupString(3846)));
                    // The previous and next entries are nested JSON text and are parsed
                    // separately, so a missing one throws and ends up in the catch block.
                    JObject shang = (JObject)JsonConvert.DeserializeObject(jarr[LookupString(9840)].ToString());
                    // A link is built only when the entry's link field differs from lookup 9850;
                    // otherwise shangyiji stays empty and its placeholder is blanked.
                    if (shang[LookupString(9546)].ToString() != LookupString(9850))
                    {
                        // The current page number p goes into the link, so moving to a neighbour
                        // keeps the same list page.
                        shangyiji = string.Concat(new string[] { LookupString(9856), shang[LookupString(9546)].ToString(), LookupString(9554), p.ToString(), LookupString(9568), Tong.BaseUrl, LookupString(3694), shang[LookupString(7080)].ToString(), LookupString(9932) });
                    }
                    JObject xia = (JObject)JsonConvert.DeserializeObject(jarr[LookupString(9964)].ToString());
                    // Same check as for the previous entry, applied to the next one.
                    if (xia[LookupString(9546)].ToString() != LookupString(9850))
                    {
                        xiayiji = string.Concat(new string[] { LookupString(9978), xia[LookupString(9546)].ToString(), LookupString(9554), p.ToString(), LookupString(9568), Tong.BaseUrl, LookupString(3694), xia[LookupString(7080)].ToString(), LookupString(9932) });
                    }
                }
                catch (Exception ex)
                {
                    // On a parse failure, the title falls back to the same text used when the
                    // fetch result matched lookup 9410.
                    title = LookupString(10054);
                    html.Append(ex.Message);
                }
            }
            else
            {
                title = LookupString(10054);
                html.Append(LookupString(9664));
            }
            // Fills five placeholders, including the raw page number, before ProcessContent.
            string page = Tong.ProcessContent(Setxml.Getxmlname(LookupString(10062)).Replace(LookupString(9708), title).Replace(LookupString(10080), xiayiji).Replace(LookupString(10096), shangyiji).Replace(LookupString(10112), p.ToString()).Replace(LookupString(9740), html.ToString()));
            Tong.WriteHeader(title);
            Response.Write(page);
            Tong.WriteFooter();
        }

        //显示内容页面
        protected void Index()
        {
            StringBuilder html = new StringBuilder();
            html.Append(Tong.ProcessContent(Setxml.Getxmlname(LookupString(10128))));
            Tong.WriteHeader(Setxml.Getxmlname(LookupString(1530), LookupString(866)));
            Response.Write(html.ToString());
            Tong.WriteFooter();
        }

        /// <summary>
        /// Searches with a keyword taken from the posted form, not the query string.
        /// </summary>
        protected void Search()
        {
            string key = string.IsNullOrEmpty(Request.Form[LookupString(10140)]) ? "" : Request.Form[LookupString(10140)];
            StringBuilder html = new StringBuilder();
            // An empty keyword skips the fetch, and the search template is shown with an empty
            // body.
            if (!string.IsNullOrEmpty(key))
            {
                // The keyword is percent-encoded with Uri.EscapeDataString so spaces and reserved
                // characters cannot split the URL.
                string c = Tong.FetchPage(string.Concat(new string[] { Tong.CaiJiUrl, LookupString(10152), Tong.Type, LookupString(10200), Uri.EscapeDataString(key) }), LookupString(9382));
                if (c != LookupString(9410))
                {
                    try
                    {
                        // The search result root must be a JSON array; an object root makes the
                        // cast throw, and its message becomes the body.
                        JArray rpJsonArr = (JArray)JsonConvert.DeserializeObject(c);
                        if (rpJsonArr.Count == 0)
                        {
                            html.Append(LookupString(10216));
                        }
                        else
                        {
                            int number = 0;
                            // All results are written, numbered from 1, with no paging.
                            for (int s = 0; s < rpJsonArr.Count; s++)
                            {
                                number++;
                                html.Append(string.Concat(LookupString(9472), number.ToString(), LookupString(7094)));
                                JToken link = rpJsonArr[s][LookupString(9546)];
                                JToken listId = rpJsonArr[s][LookupString(9314)];
                                JToken name = rpJsonArr[s][LookupString(10250)];
                                // Missing fields are guarded here, unlike in List, and give null,
                                // which string.Concat treats as empty text.
                                html.Append(string.Concat(new string[] { LookupString(9484), link == null ? null : link.ToString(), LookupString(9554), listId == null ? null : listId.ToString(), LookupString(9568), Tong.BaseUrl, LookupString(9582), name == null ? null : name.ToString(), LookupString(7256) }));
                                html.Append(LookupString(9590));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        html.Append(ex.Message);
                    }
                }
                else
                {
                    html.Append(LookupString(9664));
                }
            }
            else
            {
                html.Append("");
            }
            string page = Tong.ProcessContent(Setxml.Getxmlname(LookupString(9290)).Replace(LookupString(9708), LookupString(10264)).Replace(LookupString(9740), html.ToString()));
            Tong.WriteHeader(LookupString(10264));
            Response.Write(page);
            Tong.WriteFooter();
        }

        /// <summary>
        /// Fills a fixed table from twelve comma-separated values fetched with the current time in
        /// the URL.
        /// </summary>
        protected void BuildDetailTable()
        {
            string title = LookupString(10280);
            StringBuilder html = new StringBuilder();
            // Eleven slots start as lookup 9850 and the last as lookup 10298, so the table still
            // renders when the fetch fails.
            string[] values = new string[] { LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(9850), LookupString(10298) };
            try
            {
                // The request URL carries the current time formatted by lookup 10344.
                string c = Tong.FetchPage(string.Concat(Tong.CaiJiUrl, LookupString(10308), DateTime.Now.ToString(LookupString(10344))), LookupString(9382));
                JObject jarr = (JObject)JsonConvert.DeserializeObject(c);
                string[] parts = jarr[LookupString(10382)].ToString().Split(',');
                // Copies the first twelve parts by position. If fewer than twelve come back, the
                // index error ends the loop at that slot: earlier slots keep fetched values and
                // later ones keep their defaults. Extra parts are ignored.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = parts[i];
                }
            }
            catch
            {
            }
            html.Append(LookupString(10394));
            html.Append(LookupString(10426));
            // The displayed time is taken again at render time with a separate format (lookup
            // 10474), not from the fetch step.
            html.Append(string.Concat(LookupString(10460), DateTime.Now.ToString(LookupString(10474)), LookupString(3846)));
            html.Append(string.Concat(values[0], LookupString(10494)));
            html.Append(string.Concat(new string[] { values[1], LookupString(10522), values[2], LookupString(10522), values[3], LookupString(10522), values[4], LookupString(10522), values[5], LookupString(10522), values[6], LookupString(3846) }));
            html.Append(string.Concat(LookupString(10528), values[7], LookupString(3846)));
            html.Append(LookupString(10538));
            html.Append(string.Concat(new string[] { values[8], LookupString(10588), values[9], LookupString(10604), values[10], LookupString(10610), values[11], LookupString(10618) }));
            html.Append(LookupString(10648));
            html.Append(string.Concat(LookupString(10694), Tong.BaseUrl, LookupString(3694)));
            string page = Tong.ProcessContent(Setxml.Getxmlname(LookupString(10836)).Replace(LookupString(9708), title).Replace(LookupString(9740), html.ToString()));
            Tong.WriteHeader(title);
            Response.Write(page);
            Tong.WriteFooter();
        }

        /// <summary>
        /// Shows an item stored in a server-side XML file, chosen by a numeric id from the query
        /// string.
        /// </summary>
        protected void Own()
        {
            string title = LookupString(8478);
            int p1;
            // Because id is parsed to an int, only its digits go into the XPath built below; an
            // invalid value becomes 0.
            int id = int.TryParse(Request.QueryString[LookupString(7072)], out p1) ? p1 : 0;
            StringBuilder html = new StringBuilder();
            try
            {
                string file = LookupString(4098);
                XmlDocument doc = new XmlDocument();
                // With no resolver, the loader does not fetch external resources the file refers
                // to.
                doc.XmlResolver = null;
                doc.Load(Server.MapPath(file));
                // The XPath is assembled from two lookup fragments around the id.
                XmlNode node = doc.SelectSingleNode(string.Concat(LookupString(8430), id.ToString(), LookupString(8470)));
                if (node != null)
                {
                    // Title and content are both passed through Tong.Jie before use; a matched
                    // node lacking either child throws, and the catch block handles it.
                    title = Tong.Jie(node.SelectSingleNode(LookupString(7080)).InnerText);
                    html.Append(Tong.Jie(node.SelectSingleNode(LookupString(2820)).InnerText));
                }
                else
                {
                    // When no node matches, the default title is kept and a fixed not-found
                    // message (lookup 10850) is shown.
                    title = LookupString(8478);
                    html.Append(LookupString(10850));
                }
            }
            catch (Exception ex)
            {
                html.Append(ex.Message);
            }
            string page = Tong.ProcessContent(Setxml.Getxmlname(LookupString(104)).Replace(LookupString(9708), title).Replace(LookupString(9740), html.ToString()));
            Tong.WriteHeader(title);
            Response.Write(page);
            Tong.WriteFooter();
        }

        /// <summary>
        /// Turns a numeric id into its string through BootstrapHost.ResourceLocator; every key, URL
        /// part, markup piece and message on this page goes through here.
        /// </summary>
        internal static string LookupString(int id)
        {
            return BootstrapHost.ResourceLocator.GetString(id);
        }
    }
}
