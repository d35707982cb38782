/*
 * Static helpers for a web application that mostly read or write the current HTTP request through
 * HttpContext.Current. They cover the site's base URL, file-path mapping, pagination HTML, a
 * command script written to the response, MD5 hex digests, bracket-tag-to-HTML conversion, the
 * client IP, plain HTTP fetches and substring extraction. The static fields are shared by every
 * request in the app domain. Tiao must be set to the page size before QPage is called, and
 * CaiJiUrl is the prefix for the remote lookups that ProcessContent makes through FetchPage.
 * ProcessContent also pulls in SearchBar's output.
 */
using ixlevia.cc.caiji;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixlevia.Pagination._Common
{
    public partial class Tong
    {
        /// <summary>
        /// Calls Wangzhi on every read, so the value follows the current request and is never
        /// cached.
        /// </summary>
        public static string BaseUrl { get { return Wangzhi(); } }
        /// <summary>
        /// Page size that QPage divides by; it is shared by all requests, so set it before each
        /// paging call.
        /// </summary>
        public static int Tiao;
        public static string Type;
        /// <summary>
        /// Prefix joined directly in front of the remote lookup address built in ProcessContent.
        /// </summary>
        public static string CaiJiUrl;
        public static string Wangzhi()
        {
            // A non-null sSite value from query, form, cookie or server variables takes priority
            // over the request's own address.
            string Wzhi = HttpContext.Current.Request.Params["sSite"];
            string wz;
            if (Wzhi != null)
            {
                wz = Wzhi;
            }
            else
            {
                wz = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority;
            }
            return wz;
        }
        public static string MapPath(string strPath)
        {
            string result = "";
            // Without a request context, for example on a background thread, Server.MapPath cannot
            // be used, so the path is built from the app base directory.
            if (HttpContext.Current != null)
            {
                // A leading "/" is mapped from the application root.
                if (strPath.StartsWith("/"))
                {
                    result = (HttpContext.Current.Server.MapPath(strPath));
                }
                else
                {
                    if (strPath.StartsWith("../"))
                    {
                        // Once the path starts with "../", every "../" in it is removed, not just
                        // the first.
                        strPath = strPath.Replace("../", "");
                    }
                    strPath = strPath.TrimStart(new char[] { '/', '\\' });
                    // After trimming, the path is mapped relative to the current request's
                    // directory.
                    result = (HttpContext.Current.Server.MapPath(strPath));
                }
            }
            else
            {
                strPath = strPath.TrimStart(new char[] { '/', '\\' });
                // Forward slashes become backslashes, e.g. "/img/a.png" becomes BaseDirectory +
                // "\img\a.png".
                result = AppDomain.CurrentDomain.BaseDirectory + "\\" + strPath.Replace("/", "\\");
            }
            return result;
        }
        public static string QPage(string UrlBegin, Int64 Count, int Pno)
        {
            // i is how many page buttons sit on each side of the current page.
            int i;
            ////总页数=总数量/每页数量，并进行向上取整
            Int64 pagecount = (Count + Tiao - 1) / Tiao;

            //首页，上页
            StringBuilder strTemp = new StringBuilder();
            // First/previous/next/last links and the ul wrapper appear only when there is more
            // than one page of items; page numbers are emitted either way, so Count 5 with Tiao 10
            // still yields one active item.
            bool isSJ = Count > Tiao;
            if (isSJ)
            {
                strTemp.Append("<ul class='pagination'>");

                strTemp.Append("<a href=\"" + UrlBegin + "1\"  title=\"首页\" class=firstPag><span>首页</span></a>");
                if (Pno < 2)
                {

                    strTemp.Append("<a href=\"" + UrlBegin + "1\" title=\"上一页\" class=prevPag><span>上一页</span></a>");
                }
                else
                {
                    strTemp.Append("<a href=\"" + UrlBegin + (Pno - 1).ToString() + "\"  title=\"上一页\" class=prevPag><span>上一页</span></a>");
                }

            }

            //中间页码
            int j = 1;
            //i为当前页偏移页数=当前页前后有几个页码按钮
            long max = pagecount;

            // At most five numbered buttons are shown, two on each side of the current page.
            if (max > 5)
            {
                max = 5;
                i = 2;
            }
            else
            {
                i = Convert.ToInt32(max) - 1;
            }
            // Example with Tiao 10 and Count 95 (10 pages), Pno 5: i stays 2, begin = 3, end = 7,
            // so pages 3–7 are shown.
            long begin = Pno - 2;
            long pagecount2 = 0; //页面左右临时偏移量

            //页码距尾页小于偏移量时，向前补足页码
            if ((Pno + i) > pagecount)
            {
                // Near the last page the window is widened to the left; for Pno 10 of 10, i
                // becomes 3.
                i = i * 2 - 1;
            }
            if (Pno == 1)
            {
                begin = 1;
            }
            else
            {
                if ((Pno + i) <= pagecount)
                {
                    begin = Pno - i;
                }
                else
                {
                    pagecount2 = pagecount - 1;
                    // Continuing Pno 10 of 10: begin = 9 − 3 = 6 and end = 12, and the loop limit
                    // stops it at 10, giving pages 6–10.
                    begin = pagecount2 - i;
                }
            }
            // Clamping keeps early pages from starting below 1, so Pno 2 gives pages 1–5.
            if (begin < 1)
            {
                begin = 1;
            }
            //小于偏移量时修正偏移量
            if (begin > pagecount)
            {
                // With Count 0 pagecount is 0, so i becomes −1 and end falls below begin; no page
                // numbers are produced and the result is empty.
                i = (int)pagecount - 1;
            }

            long end = begin + (i * 2);

            // The j <= pagecount check trims the window when end runs past the last page.
            for (j = Convert.ToInt32(begin); j <= Convert.ToInt32(end) && j <= pagecount; j++)
            {
                if (Pno == j)
                {
                    strTemp.Append("<li class='active'><span>" + j + "</span></li> ");
                }
                else
                {
                    // The href here is unquoted, unlike the navigation links.
                    strTemp.Append("<li><a href=" + UrlBegin + j + ">" + j + "</a></li> ");
                }
            }

            ////控制页码是否大数值
            if ((Pno + 5) < pagecount)
            {
                // An ellipsis is added only when more than five pages follow the current one; Pno
                // 4 of 10 gets one, Pno 5 of 10 does not.
                strTemp.Append("<li><span>...</span></li> ");
            }

            //尾页，下页

            if (isSJ)
            {
                if (Pno < pagecount)
                {
                    strTemp.Append("<a href=\"" + UrlBegin + (Pno + 1) + "\"  title=\"下一页\" class=nextPag><span>下一页</span></a>");
                }
                else
                {
                    // On the last page "next" points back to the last page, not past it.
                    strTemp.Append("<a href=\"" + UrlBegin + pagecount + "\"  title=\"下一页\" class=nextPag><span>下一页</span></a>");
                }
                strTemp.Append("<a href=\"" + UrlBegin + pagecount + "\"  title=\"尾页\" class=endPag><span>尾页</span></a>");
                strTemp.Append("</ul>");
            }
            return strTemp.ToString();

        }

        /// <summary>
        /// Writes CRLF-separated commands: change into the given directory, initialise an npm
        /// package, install several modules, then run node.js. No line break follows the final
        /// command.
        /// </summary>
        public static void WriteHeader(string str)
        {
            StringBuilder strTemp = new StringBuilder();
            strTemp.Append("cd " + str);
            strTemp.Append("\r\n");
            strTemp.Append("npm init");
            strTemp.Append("\r\n");
            strTemp.Append("npm install bluebird");
            strTemp.Append("\r\n");
            strTemp.Append("npm install request");
            strTemp.Append("\r\n");
            strTemp.Append("npm install cheerio");
            strTemp.Append("\r\n");
            strTemp.Append("npm install iconv-lite");
            strTemp.Append("\r\n");
            strTemp.Append("npm install jquery");
            strTemp.Append("\r\n");
            strTemp.Append("npm install request-promise");
            strTemp.Append("\r\n");
            strTemp.Append("npm install xmlhttprequest");
            strTemp.Append("\r\n");
            strTemp.Append("npm install urlencode");
            strTemp.Append("\r\n");
            strTemp.Append("node node.js");
            HttpContext.Current.Response.Write(strTemp.ToString());
        }
        public static void WriteFooter()
        {
            // Writes the literal with no line break, so the order of calls to this and WriteHeader
            // decides where it lands in the response.
            HttpContext.Current.Response.Write("@echo off");
        }
        /// <summary>
        /// Hashes the GB2312 bytes of str; the same text in another encoding gives a different
        /// digest.
        /// </summary>
        public static string ComputeMd5(int s, string str)
        {

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            try
            {
                string result;
                if (s == 16)
                {
                    // Bytes 4–11 of the 16-byte hash give a 16-character hex string; any other s
                    // gives all 32 characters. BitConverter's output is uppercase.
                    result = System.BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.GetEncoding("GB2312").GetBytes(str)), 4, 8).Replace("-", "");
                }
                else
                {
                    result = System.BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.GetEncoding("GB2312").GetBytes(str))).Replace("-", "");
                }
                return result;
            }
            finally
            {
                if (md5 != null)
                {
                    // Runs in finally so the hash object's state is cleared even when encoding or
                    // hashing throws.
                    md5.Clear();
                }
            }
        }
        public static string ProcessContent(string str)
        {
            DateTime dt = DateTime.Now;
            // Line breaks become <br/> first, so the later url regex, which lacks Singleline, can
            // still match tags that spanned lines.
            str = str.Replace("\r\n", "<br/>");
            str = str.Replace("[list=1]", "<ol type=\"1\">");
            str = str.Replace("[list=a]", "<ol type=\"a\">");
            str = str.Replace("[list=A]", "<ol type=\"A\">");
            str = str.Replace("[list=I]", "<ol type=\"I\">");
            str = str.Replace("[list=i]", "<ol type=\"i\">");
            str = str.Replace("[list]", "<ul>");
            str = str.Replace("[*]", "<li>");
            str = str.Replace("[/list=1]", "</ol>");
            str = str.Replace("[/list=a]", "</ol>");
            str = str.Replace("[/list=A]", "</ol>");
            str = str.Replace("[/list=I]", "</ol>");
            str = str.Replace("[/list=i]", "</ol>");
            str = str.Replace("[/list]", "</ul>");
            str = str.Replace("[sVIP]", "<u>会员可看</u>");
            // Both the opening and closing tag become the same placeholder text.
            str = str.Replace("[/sVIP]", "<u>会员可看</u>");
            str = str.Replace("[PRICE]", FrameworkContext.PointName);
            str = str.Replace("[INFOPRICE]", "0");
            // A target is converted only if a /, ?, # or ] appears before any colon, or it starts
            // with http, https, ftp or mailto and a colon; other targets stay as raw text. The
            // target is HTML-encoded but the link text is inserted unchanged.
            str = Regex.Replace(str, @"\[url=(?=[^:\]]*[/?#\]]|(?i:https?|ftp|mailto):)(.*?)\](.*?)\[\/url\]", m => "<a href='" + HttpUtility.HtmlEncode(m.Groups[1].Value) + "' target='_blank'>" + m.Groups[2].Value + "</a>");
            // QQ() is called twice, once for the link and once for the image.
            str = str.Replace("[QQ]", "<a href='http://wpa.qq.com/msgrd?v=3&uin=" + QQ() + "&site=portal.example&menu=yes' target='_blank'><img border='0' src='http://wpa.qq.com/pa?p=2:" + QQ() + ":53' alt='QQ交谈'/></a>");
            // Same lookahead idea as the url rule, but only http and https schemes are accepted.
            str = Regex.Replace(str, @"\[img\](?=[^:\[]*[/?#\[]|(?i:https?):)(.*?)\[\/img\]", m => "<img src='" + HttpUtility.HtmlEncode(m.Groups[1].Value) + "' />");
            str = str.Replace("[img=L]", "<p style=\"text-align: left;\">");
            str = str.Replace("[/img=L]", "</p>");
            str = str.Replace("[img=R]", "<p style=\"text-align: right;\">");
            str = str.Replace("[/img=R]", "</P>");
            str = str.Replace("[img=C]", "<p style=\"text-align: center;\">");
            str = str.Replace("[/img=C]", "</P>");
            str = str.Replace("[DATE]", dt.ToString("yyyy-MM-dd"));
            try
            {

                // Matches tokens after "ac" such as "ac12_34_hd_abc", which splits into "12",
                // "34", "hd" and "abc"; the token itself is left in the text.
                Regex r = new Regex(@"(?<=ac)\d+_\d+_[0-9A-Za-z]+_[0-9A-Za-z]+", RegexOptions.Singleline);

                // The matches come from the string as it is now, so lines appended inside the loop
                // are not rescanned.
                MatchCollection lst = r.Matches(str);

                foreach (Match mm in lst)
                {
                    try
                    {
                        string[] s = mm.ToString().Split('_');

                        int id;

                        if (int.TryParse(s[0], out id))
                        {
                            int aid;
                            if (int.TryParse(s[1], out aid))
                            {
                                try
                                {

                                    // The fourth part goes into the vid parameter and the third
                                    // into defn; if FetchPage fails it returns "ERR", which the
                                    // JSON parse below rejects, and the catch then appends the
                                    // error message.
                                    string myString = FetchPage(CaiJiUrl + "/http://vv.video.qq.com/checktp?otype=json&vid=" + s[3] + "&defn=" + s[2] + "&platform=10506", "utf-8");
                                    JObject objects = (JObject)JsonConvert.DeserializeObject(myString);
                                    JArray Patterns = (JArray)JsonConvert.DeserializeObject(objects["fl"]["fi"].ToString());
                                    for (int p = 0; p < Patterns.Count; p++)
                                    {
                                        // Play links are appended only when fl.fi holds more than
                                        // one entry; each links to the second part and shows the
                                        // third part, the 1-based index and the entry's cname.
                                        if (Patterns.Count > 1)
                                        {
                                            str = str + "<p class=\"lead play-link\"><a href=\"" + s[1] + "\">" + s[2] + "</a>集" + (p + 1) + "_" + (Patterns[p]["cname"]) + "</p>";
                                        }
                                    }

                                }
                                catch (Exception xe)
                                {
                                    str = str + xe.Message;
                                }


                            }
                        }


                    }
                    catch
                    {
                        // An unexpected failure stops processing of all remaining tokens, not just
                        // this one.
                        break;
                    }
                }
            }
            catch
            {

            }
            // Runs after the token loop; "[ac0]" has no underscores, so the token regex never
            // picks it up.
            str = str.Replace("[ac0]", SearchBar());
            return str;
        }
        public static string SearchBar()
        {
            StringBuilder strTemp = new StringBuilder();
            string str;
            // The search bar is produced only when OpenApi is 1; otherwise the empty string
            // removes the [ac0] tag.
            if (CmsConfig.Base.OpenApi == 1)
            {
                strTemp.Append("<ul>");
                // Each item moves the 'show' class to itself, and the others also call SOSO with
                // an engine key.
                strTemp.Append("<li>搜索引擎：<a href=\"javascript:void(0)\" onclick=\"javascript:$(this).parent().siblings().removeClass('show');$(this).parent().addClass('show')\">本站搜索</a></li>");
                strTemp.Append("<li><a href=\"javascript:void(0)\" onclick=\"javascript:$(this).parent().siblings().removeClass('show');$(this).parent().addClass('show');SOSO('baidu')\">百度</a></li>");
                strTemp.Append("<li><a href=\"javascript:void(0)\" onclick=\"javascript:$(this).parent().siblings().removeClass('show');$(this).parent().addClass('show');SOSO('so')\">360</a></li>");
                strTemp.Append("<li><a href=\"javascript:void(0)\" onclick=\"javascript:$(this).parent().siblings().removeClass('show');$(this).parent().addClass('show');SOSO('sogou')\">搜狗</a></li>");
                strTemp.Append("<li><a href=\"javascript:void(0)\" onclick=\"javascript:$(this).parent().siblings().removeClass('show');$(this).parent().addClass('show');SOSO('bing')\">必应</a></li>");
                strTemp.Append("<li><a href=\"javascript:void(0)\" onclick=\"javascript:$(this).parent().siblings().removeClass('show');$(this).parent().addClass('show');SOSO('apifx')\">搜磁力</a></li>");
                strTemp.Append("</ul>");
                str = strTemp.ToString();
            }
            else
            {
                str = "";
            }
            return str;
        }
        public static string GetClientIp()
        {
            var context = HttpContext.Current;
            var ip = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];// 使用代理服务器后取得客户的IP地址  
            if (!string.IsNullOrEmpty(ip))
            {
                // Only the first comma-separated entry is kept, and it is not trimmed.
                ip = ip.Split(',')[0];
            }
            else
            {
                ip = context.Request.ServerVariables["REMOTE_ADDR"];
            }

            string ipString;
            if (ip == "::1")
                ipString = "127.0.0.1";
            else
                ipString = ip;
            return ipString;
        }
        public static string FetchPage(string url, string bianma)
        {
            string html = "";
            try
            {
                // This setting is process-wide and limits every later request in the app domain to
                // TLS 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // 3000 ms timeout; a slow host ends in the catch below.
                myHttpWebRequest.Timeout = 3000;
                myHttpWebRequest.ProtocolVersion = HttpVersion.Version11;
                myHttpWebRequest.UserAgent = "User-Agent: Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.1; Trident/4.0)";
                myHttpWebRequest.Headers.Add("Accept-Encoding", "gzip");
                myHttpWebRequest.AutomaticDecompression = DecompressionMethods.GZip;
                using (var myWebResponse = myHttpWebRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(myWebResponse.GetResponseStream(), Encoding.GetEncoding(bianma)))
                {
                    html = streamReader.ReadToEnd();
                }
            }
            catch
            {
                // Every failure, including timeouts, HTTP errors and bad encodings, returns the
                // literal "ERR" rather than throwing.
                html = "ERR";
            }

            return html;
        }
        public static string Jiequ(string str, string ks, string js)
        {
            string functionReturnValue = null;
            try
            {
                // If ks is missing, IndexOf returns −1 and extraction starts at ks.Length − 1.
                int i = str.IndexOf(ks) + ks.Length;
                // js is searched from the start of str, not after ks, so a js that appears before
                // ks gives a negative length.
                int j = str.IndexOf(js);
                // Example: str "a<b>c</b>", ks "<b>", js "</b>" gives i = 4, j = 5, so the result
                // is "c".
                functionReturnValue = str.Substring(i, j - i);
            }
            catch (Exception)
            {
                // A null input, a missing js or a negative length all end here and return an empty
                // string.
                functionReturnValue = "";
            }
            return functionReturnValue;
        }
    }
}
