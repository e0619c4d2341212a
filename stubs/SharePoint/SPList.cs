// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): a list, its
// fields and content types, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPList
    {
        private readonly List<SPListItem> items = new List<SPListItem>();
        private int lastId;

        internal SPList(string title, string url)
        {
            ID = Guid.NewGuid();
            Title = title;
            RootFolderUrl = url.Trim('/');
            Fields = new SPFieldCollection();
            // A new list here has only this Title field; a SharePoint list also carries built-in
            // fields such as ID, Created and Modified.
            Fields.Add(new SPField(Guid.NewGuid(), "Title", "Titel"));
            ContentTypes = new SPContentTypeCollection();
        }

        public Guid ID { get; private set; }
        public string Title { get; private set; }
        internal string RootFolderUrl { get; private set; }
        public bool Hidden { get; private set; }
        public bool IsApplicationList { get; private set; }
        /// <summary>The stand-in opens forms as pages, never as dialogs.</summary>
        public bool NavigateForFormsPages { get { return true; } }

        public string DefaultViewUrl { get { return "/" + RootFolderUrl + "/AllItems.aspx"; } }
        public string DefaultNewFormUrl { get { return "/" + RootFolderUrl + "/NewForm.aspx"; } }
        public string DefaultDisplayFormUrl { get { return "/" + RootFolderUrl + "/DispForm.aspx"; } }
        public string DefaultEditFormUrl { get { return "/" + RootFolderUrl + "/EditForm.aspx"; } }

        public SPFieldCollection Fields { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }

        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, items); }
        }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = items.FirstOrDefault(i => i.ID == id);
            if (item == null)
                throw new ArgumentException("Das Element " + id + " existiert nicht.");
            return item;
        }

        /// <summary>The items that match the query's CAML Where (And of Eq on Text or Boolean).</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            XElement where = XElement.Parse(query.Query);
            return new SPListItemCollection(this, items.Where(i => where.Elements().All(c => Matches(i, c))));
        }

        private static bool Matches(SPListItem item, XElement condition)
        {
            switch (condition.Name.LocalName)
            {
                case "And":
                    return condition.Elements().All(c => Matches(item, c));
                case "Eq":
                    object value = item[(string)condition.Element("FieldRef").Attribute("Name")];
                    XElement expected = condition.Element("Value");
                    if ((string)expected.Attribute("Type") == "Boolean")
                        return value != null && Convert.ToBoolean(value) == (expected.Value.Trim() == "1");
                    return value != null && value.ToString() == expected.Value;
                default:
                    throw new NotSupportedException("CAML " + condition.Name.LocalName);
            }
        }

        /// <summary>
        /// Does nothing here, as the list lives in memory; SharePoint's SPList.Update saves changed
        /// list properties to the content database.
        /// </summary>
        public void Update() { }

        internal void Store(SPListItem item)
        {
            if (item.ID == 0)
            {
                item.ID = ++lastId;
                items.Add(item);
            }
        }

        internal void Delete(int id)
        {
            items.Remove(GetItemById(id));
        }
    }

    public class SPField
    {
        internal SPField(Guid id, string internalName, string title)
        {
            Id = id;
            InternalName = internalName;
            Title = title;
        }

        public Guid Id { get; private set; }
        public string InternalName { get; private set; }
        public string Title { get; private set; }
    }

    public class SPFieldChoice : SPField
    {
        internal SPFieldChoice(Guid id, string internalName, string title, IEnumerable<string> choices) : base(id, internalName, title)
        {
            Choices = new StringCollection();
            Choices.AddRange(choices.ToArray());
        }

        public StringCollection Choices { get; private set; }
    }

    public class SPFieldCollection
    {
        private readonly List<SPField> fields = new List<SPField>();

        public SPField this[Guid id]
        {
            get
            {
                SPField field = fields.FirstOrDefault(f => f.Id == id);
                if (field == null)
                    throw new ArgumentException("Das Feld " + id + " existiert nicht.");
                return field;
            }
        }

        internal void Add(SPField field)
        {
            if (!fields.Any(f => f.Id == field.Id))
                fields.Add(field);
        }

        /// <summary>The internal name of the field with this internal or display name.</summary>
        internal string InternalNameOf(string name)
        {
            SPField field = fields.FirstOrDefault(f => f.InternalName == name) ?? fields.FirstOrDefault(f => f.Title == name);
            return field != null ? field.InternalName : name;
        }
    }

    public class SPContentType
    {
        internal SPContentType(string id, IEnumerable<SPField> fields)
        {
            Id = id;
            Fields = fields.ToList();
        }

        internal string Id { get; private set; }
        internal List<SPField> Fields { get; private set; }
        public string NewFormUrl { get; set; }
        public string DisplayFormUrl { get; set; }
        public string EditFormUrl { get; set; }

        /// <summary>
        /// Does nothing here, so form URLs set on the object are simply kept; SharePoint's
        /// SPContentType.Update writes the changes to the database.
        /// </summary>
        public void Update() { }
    }

    public class SPContentTypeCollection : IEnumerable
    {
        private readonly List<SPContentType> contentTypes = new List<SPContentType>();

        internal int Count { get { return contentTypes.Count; } }
        internal SPContentType this[int index] { get { return contentTypes[index]; } }

        internal void Add(SPContentType contentType)
        {
            contentTypes.Add(contentType);
        }

        public IEnumerator GetEnumerator()
        {
            return contentTypes.GetEnumerator();
        }
    }
}
