// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): a web and its
// lists, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPWeb
    {
        public SPWeb(string url) : this(url, new SPListCollection()) { }

        internal SPWeb(string url, SPListCollection lists)
        {
            Url = url.TrimEnd('/');
            Lists = lists;
        }

        /// <summary>scheme://host:port with no trailing slash, as for a root site.</summary>
        public string Url { get; private set; }
        public SPListCollection Lists { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }

        /// <summary>The list whose root folder the full or server-relative URL names.</summary>
        public SPList GetList(string strUrl)
        {
            string path = strUrl.Contains("://") ? new Uri(strUrl).AbsolutePath : strUrl;
            path = Uri.UnescapeDataString(path).Trim('/');
            SPList list = Lists.Cast<SPList>().FirstOrDefault(l => string.Equals(l.RootFolderUrl, path, StringComparison.OrdinalIgnoreCase));
            if (list == null)
                throw new FileNotFoundException("Die Liste " + strUrl + " existiert nicht.");
            return list;
        }
    }

    public enum SPListTemplateType
    {
        GenericList = 100
    }

    public class SPListCollection : IEnumerable
    {
        private readonly List<SPList> lists = new List<SPList>();

        /// <summary>Creates a list at Lists/title and returns its id.</summary>
        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            return Add(title, "Lists/" + title);
        }

        internal Guid Add(string title, string url)
        {
            SPList list = new SPList(title, url);
            lists.Add(list);
            return list.ID;
        }

        public SPList this[Guid id]
        {
            get { return lists.First(l => l.ID == id); }
        }

        public IEnumerator GetEnumerator()
        {
            return lists.ToList().GetEnumerator();
        }
    }
}
