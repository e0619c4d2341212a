// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): URL, redirect
// and encoding helpers.
using System;
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public enum SPRedirectFlags
    {
        Default = 0,
        UseSource = 1
    }

    public static class SPUtility
    {
        public static string ConcatUrls(string firstPart, string secondPart)
        {
            return SPUrlUtility.CombineUrl(firstPart, secondPart);
        }

        /// <summary>Sends an HTTP redirect and ends the response.</summary>
        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            context.Response.Redirect(url, true);
            return true;
        }

        /// <summary>
        /// With UseSource, the request's Source value when it is relative or on the request's own
        /// host; else the fallback. Returns whether a URL was found.
        /// </summary>
        public static bool DetermineRedirectUrl(string urlFallback, SPRedirectFlags flags, HttpContext context, string queryString, out string redirectUrl)
        {
            redirectUrl = urlFallback;
            string source = context.Request.QueryString["Source"];
            Uri target;
            if ((flags & SPRedirectFlags.UseSource) != 0 && !string.IsNullOrEmpty(source)
                && Uri.TryCreate(context.Request.Url, source, out target)
                && string.Equals(target.Host, context.Request.Url.Host, StringComparison.OrdinalIgnoreCase))
            {
                redirectUrl = source;
            }
            return !string.IsNullOrEmpty(redirectUrl);
        }
    }

    public static class SPUrlUtility
    {
        /// <summary>Joins two URL parts with exactly one slash.</summary>
        public static string CombineUrl(string baseUrlPath, string additionalNodes)
        {
            return baseUrlPath.TrimEnd('/') + "/" + additionalNodes.TrimStart('/');
        }
    }

    public static class SPHttpUtility
    {
        public static string EcmaScriptStringLiteralEncode(string scriptLiteralToEncode)
        {
            return HttpUtility.JavaScriptStringEncode(scriptLiteralToEncode);
        }
    }
}
