/*
 * Unit tests for Tong's static helpers: pagination HTML from QPage, code-to-HTML conversion in
 * ProcessContent, MD5 hex strings and the Jia/Jie round trip. The tests set shared static fields
 * (Tiao, OpenApi, CaiJiUrl) before each call, so parallel runs are turned off for the whole
 * assembly. One test serves JSON from a local HttpListener so that ProcessContent has episode
 * names to fetch.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using ixlevia.cc.caiji;
using Ixlevia.Pagination._Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixlevia.Pagination.Tests
{
    public class RulesTests
    {
        [Fact]
        public void QPageHasNoLinksForASinglePage()
        {
            // Tiao acts as items per page: 5 items at 10 per page make one page, so no link is
            // drawn.
            Tong.Tiao = 10;
            Assert.DoesNotContain("<a", Tong.QPage("u", 5, 1));
        }

        [Fact]
        public void QPageLinksAroundTheActivePage()
        {
            Tong.Tiao = 10;
            // 100 items at 10 per page give pages 1 to 10, and each href is the prefix followed by
            // the page number.
            string middle = Tong.QPage("u", 100, 5);
            Assert.Contains("href=\"u1\"  title=\"首页\"", middle);
            Assert.Contains("href=\"u4\"  title=\"上一页\"", middle);
            Assert.Contains("<li class='active'><span>5</span></li>", middle);
            Assert.Contains("<li><a href=u6>6</a></li>", middle);
            Assert.Contains("href=\"u6\"  title=\"下一页\"", middle);
            Assert.Contains("href=\"u10\"  title=\"尾页\"", middle);

            // On the first page the previous link stays at u1 rather than u0, and it has one space
            // before title where the other links have two.
            string first = Tong.QPage("u", 100, 1);
            Assert.Contains("href=\"u1\" title=\"上一页\"", first);
            Assert.Contains("<li class='active'><span>1</span></li>", first);
            Assert.Contains("href=\"u2\"  title=\"下一页\"", first);

            // On the last page the next link stays at u10 rather than going to u11.
            string last = Tong.QPage("u", 100, 10);
            Assert.Contains("href=\"u9\"  title=\"上一页\"", last);
            Assert.Contains("href=\"u10\"  title=\"下一页\"", last);

            // On page 8 the numbered run shows pages 6 and 7 before the active page.
            string eighth = Tong.QPage("u", 100, 8);
            Assert.Contains("<li><a href=u6>6</a></li> <li><a href=u7>7</a></li> <li class='active'><span>8</span></li>", eighth);
        }

        [Fact]
        public void ProcessContentTurnsCodesIntoHtml()
        {
            CmsConfig.Base.OpenApi = 1;
            // DATE becomes today's date as yyyy-MM-dd, so the expected text is built from
            // DateTime.Now. With OpenApi at 1, [ac0] appends a bar that starts with <ul>.
            string html = Tong.ProcessContent("[list][*]a[/list][url=/x]y[/url][img]p.png[/img][DATE][ac0]");
            Assert.StartsWith("<ul><li>a</ul><a href='/x' target='_blank'>y</a><img src='p.png' />" + DateTime.Now.ToString("yyyy-MM-dd") + "<ul>", html);
            Assert.Contains("SOSO('baidu')", html);

            // An apostrophe in the link target comes out as &#39;, while a javascript: target is
            // left as raw code and is not turned into a link.
            Assert.Equal("<a href='/s?q=it&#39;s' target='_blank'>b</a>[url=javascript:void(0)]c[/url]", Tong.ProcessContent("[url=/s?q=it's]b[/url][url=javascript:void(0)]c[/url]"));

            CmsConfig.Base.OpenApi = 0;
            // With OpenApi at 0, [ac0] yields nothing.
            Assert.Equal("", Tong.ProcessContent("[ac0]"));
        }

        [Fact]
        public void ProcessContentListsTheEpisodesOfEachVideo()
        {
            // The thread answers every request with the same two-episode JSON. Once Stop is
            // called, GetContext throws and the thread exits through the empty catch.
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8095/");
            listener.Start();
            new Thread(() =>
            {
                byte[] body = Encoding.UTF8.GetBytes("{\"fl\":{\"fi\":[{\"cname\":\"one\"},{\"cname\":\"two\"}]}}");
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            Tong.CaiJiUrl = "http://127.0.0.1:8095";
            // FetchPage is expected to return ERR for this path on both calls.
            Assert.Equal("ERR", Tong.FetchPage(Tong.CaiJiUrl, "s9382"));
            Assert.Equal("ERR", Tong.FetchPage(Tong.CaiJiUrl, "s9382"));
            // The code text is kept in front, and each fetched name follows in a play-link
            // paragraph numbered 1 and 2. The paragraph's link is 2 and its text is shd, the
            // second and third underscore parts of the code.
            string html = Tong.ProcessContent("ac1_2_shd_v0a");
            listener.Stop();
            Assert.Equal("ac1_2_shd_v0a<p class=\"lead play-link\"><a href=\"2\">shd</a>集1_one</p><p class=\"lead play-link\"><a href=\"2\">shd</a>集2_two</p>", html);
        }

        [Fact]
        public void ComputeMd5GivesBothForms()
        {
            // 32 gives all 32 uppercase hex digits. 16 gives the middle 16 (characters 8 to 23):
            // 7A57A5A743894A0E sits inside the full hash.
            Assert.Equal("21232F297A57A5A743894A0E4A801FC3", Tong.ComputeMd5(32, "admin"));
            Assert.Equal("7A57A5A743894A0E", Tong.ComputeMd5(16, "admin"));
            // This pins the hash of non-ASCII text, so a change in how text is turned into bytes
            // would fail it.
            Assert.Equal("BCCE109775E8E1972E9F5FCDA3E12895", Tong.ComputeMd5(32, "中文"));
        }

        [Fact]
        public void JieReadsBackWhatJiaStores()
        {
            Assert.Equal("管理员 admin", Tong.Jie(Tong.Jia("管理员 admin")));
            // An empty stored value reads back as an empty string.
            Assert.Equal("", Tong.Jie(""));
        }
    }
}
