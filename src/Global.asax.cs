/*
 * Copies five Web.config appSettings values into static fields once, when the application starts.
 */
using System;
using System.Configuration;
using System.Web;
using ixlevia.cc.caiji;
using Ixlevia.Pagination._Common;

namespace Ixlevia.Pagination
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // int.Parse throws on a missing or non-numeric Tiao, and likewise OpenApi below, which
            // fails the start.
            Tong.Tiao = int.Parse(ConfigurationManager.AppSettings["Tiao"]);
            Tong.Type = ConfigurationManager.AppSettings["Type"];
            Tong.CaiJiUrl = ConfigurationManager.AppSettings["CaiJiUrl"];
            FrameworkContext.PointName = ConfigurationManager.AppSettings["PointName"];
            CmsConfig.Base.OpenApi = int.Parse(ConfigurationManager.AppSettings["OpenApi"]);
        }
    }
}
