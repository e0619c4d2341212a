// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): feature
// receivers and the activation of the site's features from their Feature.xml and Elements.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; internal set; }
    }

    public class SPFeature
    {
        private static readonly XNamespace sp = "http://schemas.microsoft.com/sharepoint/";

        /// <summary>The web for a web-scoped feature.</summary>
        public object Parent { get; private set; }

        /// <summary>
        /// Activates every feature under App_Data/FEATURES of the site folder: provisions the fields,
        /// content types, list instances, content type bindings and delegate controls of its element
        /// manifests, then calls its receiver's FeatureActivated with the web as Feature.Parent.
        /// </summary>
        internal static void ActivateAll(SPWeb web, string sitePath)
        {
            string featuresPath = Path.Combine(sitePath, "App_Data", "FEATURES");
            if (!Directory.Exists(featuresPath))
                return;

            foreach (string featureXml in Directory.GetFiles(featuresPath, "Feature.xml", SearchOption.AllDirectories))
            {
                XElement feature = XElement.Load(featureXml);
                foreach (XElement manifest in feature.Descendants(sp + "ElementManifest"))
                    Provision(web, XElement.Load(Path.Combine(Path.GetDirectoryName(featureXml), (string)manifest.Attribute("Location"))));

                string receiverClass = (string)feature.Attribute("ReceiverClass");
                if (!string.IsNullOrEmpty(receiverClass))
                {
                    Type type = Type.GetType(receiverClass + ", " + (string)feature.Attribute("ReceiverAssembly"), true);
                    SPFeatureReceiver receiver = (SPFeatureReceiver)Activator.CreateInstance(type);
                    // Parent is always the web here, whatever the feature's Scope; in SharePoint
                    // it is the site collection for a Site-scoped feature and the web application
                    // or farm for those scopes.
                    receiver.FeatureActivated(new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = web } });
                }
            }
        }

        private static void Provision(SPWeb web, XElement elements)
        {
            Dictionary<Guid, SPField> fields = new Dictionary<Guid, SPField>();
            Dictionary<string, SPContentType> contentTypes = new Dictionary<string, SPContentType>(StringComparer.OrdinalIgnoreCase);

            foreach (XElement element in elements.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "Field":
                        Guid id = Guid.Parse((string)element.Attribute("ID"));
                        string name = (string)element.Attribute("Name");
                        string title = (string)element.Attribute("DisplayName");
                        fields[id] = (string)element.Attribute("Type") == "Choice"
                            ? new SPFieldChoice(id, name, title, element.Descendants(sp + "CHOICE").Select(c => c.Value))
                            : new SPField(id, name, title);
                        break;
                    case "ContentType":
                        contentTypes[(string)element.Attribute("ID")] = new SPContentType((string)element.Attribute("ID"),
                            element.Descendants(sp + "FieldRef").Select(f => fields[Guid.Parse((string)f.Attribute("ID"))]));
                        break;
                    case "ListInstance":
                        web.Lists.Add((string)element.Attribute("Title"), (string)element.Attribute("Url"));
                        break;
                    case "ContentTypeBinding":
                        SPList list = web.GetList((string)element.Attribute("ListUrl"));
                        SPContentType contentType = contentTypes[(string)element.Attribute("ContentTypeId")];
                        list.ContentTypes.Add(new SPContentType(contentType.Id, contentType.Fields));
                        contentType.Fields.ForEach(list.Fields.Add);
                        break;
                    case "Control":
                        DelegateControl.Register((string)element.Attribute("Id"), (string)element.Attribute("ControlSrc"), (int?)element.Attribute("Sequence") ?? 100);
                        break;
                }
            }
        }
    }
}
