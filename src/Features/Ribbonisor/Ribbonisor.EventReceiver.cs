using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls.WebParts;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Ribbonisor.Features.Ribbonisor
{
    /// <summary>
    /// This class handles events raised during feature activation.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("3c9f2705-1065-47e8-bda1-899880b1fe88")]
    public class RibbonisorEventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Points every content type of the settings list at the custom form pages under _layouts,
        /// so its items open in the add-on's own new, view and edit forms.
        /// </summary>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The feature is web-scoped, so its parent is the SPWeb.
            SPWeb web = (SPWeb)properties.Feature.Parent;
            web.AllowUnsafeUpdates = true;

            // Throws if the settings list does not exist at Lists/Ribbonisor below this web.
            SPList myList = web.GetList(SPUtility.ConcatUrls(web.Url, Globals.listUrlRibbonisor));

            foreach (SPContentType ct in myList.ContentTypes)
            {
                ct.NewFormUrl = "_layouts/15/Ribbonisor/NewForm.aspx";
                ct.DisplayFormUrl = "_layouts/15/Ribbonisor/DispForm.aspx";
                ct.EditFormUrl = "_layouts/15/Ribbonisor/EditForm.aspx";
                ct.Update();
            }

            web.AllowUnsafeUpdates = false;
        }
    }
}
