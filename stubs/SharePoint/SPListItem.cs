// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): list items and
// queries, kept in memory.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPListItem
    {
        private readonly SPList list;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list)
        {
            this.list = list;
        }

        public int ID { get; internal set; }

        /// <summary>A field's value by internal or display name; null for a field never set.</summary>
        public object this[string fieldName]
        {
            get
            {
                object value;
                return values.TryGetValue(list.Fields.InternalNameOf(fieldName), out value) ? value : null;
            }
            set { values[list.Fields.InternalNameOf(fieldName)] = value; }
        }

        /// <summary>Stores the item; a new one gets the next ID.</summary>
        public void Update()
        {
            list.Store(this);
        }
    }

    public class SPListItemCollection : IEnumerable
    {
        private readonly SPList list;
        private readonly List<SPListItem> items;

        internal SPListItemCollection(SPList list, IEnumerable<SPListItem> items)
        {
            this.list = list;
            this.items = items.ToList();
        }

        public int Count { get { return items.Count; } }

        /// <summary>A new item, stored by its Update().</summary>
        public SPListItem Add()
        {
            return new SPListItem(list);
        }

        public void DeleteItemById(int id)
        {
            list.Delete(id);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class SPQuery
    {
        /// <summary>CAML: a Where element.</summary>
        public string Query { get; set; }
    }
}
