namespace Ribbonisor.Layouts.Ribbonisor
{
    public partial class EditForm
    {
        protected global::System.Web.UI.WebControls.TextBox tbTitle;
        protected global::System.Web.UI.WebControls.TextBox tbDescription;
        protected global::System.Web.UI.WebControls.TextBox tbImage16x16;
        protected global::System.Web.UI.WebControls.TextBox tbImage32x32;
        protected global::System.Web.UI.WebControls.DropDownList ddlList;
        protected global::System.Web.UI.WebControls.CheckBox cbShowInList;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ddlListPosition;
        protected global::System.Web.UI.WebControls.TextBox tbTabList;
        protected global::System.Web.UI.WebControls.TextBox tbGroupList;
        protected global::System.Web.UI.WebControls.TextBox tbSequenceList;
        protected global::System.Web.UI.WebControls.CheckBox cbShowInNewForm;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ddlNewFormPosition;
        protected global::System.Web.UI.WebControls.TextBox tbTabNewForm;
        protected global::System.Web.UI.WebControls.TextBox tbGroupNewForm;
        protected global::System.Web.UI.WebControls.TextBox tbSequenceNewForm;
        protected global::System.Web.UI.WebControls.CheckBox cbShowInDispForm;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ddlDispFormPosition;
        protected global::System.Web.UI.WebControls.TextBox tbTabDispForm;
        protected global::System.Web.UI.WebControls.TextBox tbGroupDispForm;
        protected global::System.Web.UI.WebControls.TextBox tbSequenceDispForm;
        protected global::System.Web.UI.WebControls.CheckBox cbShowInEditForm;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ddlEditFormPosition;
        protected global::System.Web.UI.WebControls.TextBox tbTabEditForm;
        protected global::System.Web.UI.WebControls.TextBox tbGroupEditForm;
        protected global::System.Web.UI.WebControls.TextBox tbSequenceEditForm;
        protected global::System.Web.UI.WebControls.TextBox tbClickFunction;
        protected global::System.Web.UI.WebControls.TextBox tbEnabledFunction;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
