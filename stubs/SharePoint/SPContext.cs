// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): the context of
// the current HTTP request on the one stand-in site collection.
using System;
using System.Linq;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        private SPContext(HttpRequest request)
        {
            Site = new SPSite(request.Url.GetLeftPart(UriPartial.Authority));
            Web = Site.RootWeb;

            Guid listId;
            if (Guid.TryParse(request.QueryString["List"], out listId))
                List = Web.Lists.Cast<SPList>().FirstOrDefault(l => l.ID == listId);
            else
                List = Web.Lists.Cast<SPList>().FirstOrDefault(l => request.Path.StartsWith("/" + l.RootFolderUrl + "/", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The context of the current request, made once per request.</summary>
        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null)
                    return null;
                SPContext context = http.Items[typeof(SPContext)] as SPContext;
                if (context == null)
                {
                    context = new SPContext(http.Request);
                    http.Items[typeof(SPContext)] = context;
                }
                return context;
            }
        }

        public SPSite Site { get; private set; }
        public SPWeb Web { get; private set; }
        public SPList List { get; private set; }
    }

    /// <summary>
    /// The root site collection at the application root. Its data lives in memory while the server
    /// runs; on first use it gets the list "Aufgaben" and every feature of the site is activated.
    /// </summary>
    public class SPSite
    {
        private static readonly object provisionLock = new object();
        private static SPListCollection lists;

        internal SPSite(string url)
        {
            Url = url;
            lock (provisionLock)
            {
                if (lists == null)
                {
                    SPWeb web = new SPWeb(url);
                    web.Lists.Add("Aufgaben", "", SPListTemplateType.GenericList);
                    lists = web.Lists;
                    SPFeature.ActivateAll(web, HttpRuntime.AppDomainAppPath);
                }
            }
            RootWeb = new SPWeb(url, lists);
        }

        public string Url { get; private set; }
        public string ServerRelativeUrl { get { return "/"; } }
        internal SPWeb RootWeb { get; private set; }
    }
}
