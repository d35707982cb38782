/*
 * Integration tests that drive the running site over HTTP at SITE_URL and check the files it
 * writes under SITE_DIR. Send posts a URL-encoded form when one is given and never follows
 * redirects, so a test can assert the 302 itself. Page requires a 200 and returns the body.
 * Setting reads one named entry's content attribute from the site's settings XML file, and LogIn
 * must run first in any test that reaches admin pages.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Ixlevia.Pagination._Common;
using Xunit;

namespace Ixlevia.Pagination.Tests
{
    /// <summary>
    /// The jobs through the site as serve.sh serves it (tests/run.sh starts it), as a browser that keeps its cookies.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// Both are null if the variable is unset, and then the requests and Path.Combine fail.
        /// </summary>
        static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL");
        static readonly string Dir = Environment.GetEnvironmentVariable("SITE_DIR");
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with no cookies and must
        /// log in itself.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();

        HttpWebResponse Send(string path, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url + "/" + path);
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            // A null form sends a GET. Any other string, even an empty one, sends a POST.
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            // GetResponse throws WebException on 4xx and 5xx statuses, so those fail the test
            // before any status assert is reached.
            return (HttpWebResponse)request.GetResponse();
        }

        string Page(string path, string form = null)
        {
            using (var response = Send(path, form))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        void LogIn()
        {
            // Posts admin in both fields. The session cookie the site returns is kept in cookies
            // for the test's later requests.
            Assert.Contains("s1244", Page("Admin.aspx?s10=s32", "s866=admin&s878=admin"));
        }

        string Setting(string name)
        {
            // Single throws if the name is missing or repeated, and Value throws if the content
            // attribute is absent.
            return XDocument.Load(Path.Combine(Dir, "s6882")).Root.Elements("setting")
                .Single(e => (string)e.Attribute("name") == name).Attribute("content").Value;
        }

        [Fact]
        public void LoginFormIsShown()
        {
            string html = Page("Admin.aspx?s10=s18");
            Assert.Contains("s196s314s332s344", html);
            Assert.Contains("s828s846", html);
        }

        [Fact]
        public void LoginSaveChecksTheLoginAndStoresTheToken()
        {
            // An empty first field, an empty second field, an unknown name and a wrong second
            // field each give their own message. Only after these does a proper login happen.
            Assert.Contains("s888", Page("Admin.aspx?s10=s32", "s866=&s878=admin"));
            Assert.Contains("s970", Page("Admin.aspx?s10=s32", "s866=admin&s878="));
            Assert.Contains("s1084", Page("Admin.aspx?s10=s32", "s866=bob&s878=admin"));
            Assert.Contains("s1164", Page("Admin.aspx?s10=s32", "s866=admin&s878=wrong"));
            LogIn();
            // The stored token is Jia-encoded and must decode to exactly 16 characters.
            Assert.Equal(16, Tong.Jie(Setting("s0")).Length);
        }

        [Fact]
        public void AdminRedirectsWithoutASession()
        {
            // Fresh cookies mean there is no session, so the admin page answers 302 Found.
            using (var response = Send("Admin.aspx?s10=s92", null))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            }
        }

        [Fact]
        public void HomeHelpAndLogout()
        {
            LogIn();
            Assert.Contains("s1714admins1724", Page("Admin.aspx"));
            Assert.Contains("s4258s4294", Page("Admin.aspx?s10=s92"));
            Assert.Contains("s5406s5438", Page("Admin.aspx?s10=s160"));
            Assert.Contains("s5308", Page("Admin.aspx?s10=s160&s2800=s2800"));
            // After the requests above, the same cookies no longer reach the admin home page,
            // which redirects with 302.
            using (var response = Send("Admin.aspx", null))
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            }
        }

        [Fact]
        public void CssIsSavedAndShown()
        {
            LogIn();
            // The form value is body{color:red} URL-encoded. The test checks that it lands
            // verbatim in the file and is shown back in the editor.
            Assert.Contains("s2862", Page("Admin.aspx?s10=s114&s2800=s2800", "s2820=body%7Bcolor%3Ared%7D"));
            Assert.Equal("body{color:red}", File.ReadAllText(Path.Combine(Dir, "s2838")));
            Assert.Contains("s3124body{color:red}s3272", Page("Admin.aspx?s10=s114"));
        }

        [Fact]
        public void TemplateIsSavedAndShownOnTheHomePage()
        {
            LogIn();
            // A first save is made so that the checked save runs when the setting already has a
            // value.
            Page("Admin.aspx?s10=s124&s3440=s10128&s2800=s2800", "s2820=first");
            const string template = "<p>[url=/a]首页[/url][PRICE]</p>";
            Assert.Contains("s2862", Page("Admin.aspx?s10=s124&s3440=s10128&s2800=s2800", "s2820=" + Uri.EscapeDataString(template)));
            // Templates are stored Jia-encoded, so Jie of the setting gives back the exact text.
            Assert.Equal(template, Tong.Jie(Setting("s10128")));
            Assert.Contains("s3702" + template + "s3272", Page("Admin.aspx?s10=s124&s3440=s10128"));
            // On the home page, [url=/a] becomes a target-blank link and [PRICE] is replaced by
            // the point name, expected here as points.
            Assert.Contains("<p><a href='/a' target='_blank'>首页</a>points</p>", Page("Default.aspx"));
            // A quoted value in the query is echoed back HTML-encoded as &quot;.
            Assert.Contains("s3560say &quot;hi&quot;s3694", Page("Admin.aspx?s10=s124&s3440=" + Uri.EscapeDataString("say \"hi\"")));
        }

        [Fact]
        public void OwnArticleEditFormForAMissingId()
        {
            LogIn();
            // Resets that file to an empty settings element so that id 5 is sure not to exist.
            File.WriteAllText(Path.Combine(Dir, "s4098"), "<settings></settings>");
            Assert.Contains("s90685s9130s8478s9136", Page("Admin.aspx?s10=s104&s4130=s4212&s7072=5"));
        }

        [Fact]
        public void PasswordChangeChecksItsFields()
        {
            LogIn();
            Assert.Contains("s6014s6136", Page("Admin.aspx?s10=s144"));
            const string save = "Admin.aspx?s10=s144&s2800=s2800";
            // Mismatched new entries, an unknown name and a wrong current password each give their
            // own message. The last two posts have matching new entries, so only the checked field
            // differs.
            Assert.Contains("s5672", Page(save, "s866=admin&s878=admin&s5528=a&s5546=b&s5562=c"));
            Assert.Contains("s5690", Page(save, "s866=bob&s878=admin&s5528=a&s5546=b&s5562=b"));
            Assert.Contains("s5718", Page(save, "s866=admin&s878=wrong&s5528=a&s5546=b&s5562=b"));
        }

        [Fact]
        public void FrontSearchAndTable()
        {
            LogIn();
            // %7C is the URL encoding of |, so the saved content is pipe-separated.
            Page("Admin.aspx?s10=s124&s3440=s9290&s2800=s2800", "s2820=s9708%7Cs9740%7C");
            Assert.Contains("s10264||", Page("Default.aspx?s10=s9290"));
            Page("Admin.aspx?s10=s124&s3440=s10836&s2800=s2800", "s2820=s9708%7Cs9740");
            // The table page is built from the setting saved just above, and the asserts pin
            // pieces of its generated rows.
            string table = Page("Default.aspx?s10=s9306");
            Assert.Contains("s10280|s10394s10426", table);
            Assert.Contains("s9850s10494s9850s10522", table);
            Assert.Contains("s9850s10610s10298s10618", table);
        }
    }
}
