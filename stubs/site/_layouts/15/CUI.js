// Stand-in for SharePoint's client ribbon library (SharePoint cannot run here): the base of a
// page component.
var CUI = CUI || {};
CUI.Page = CUI.Page || {};

CUI.Page.PageComponent = function () {
};

CUI.Page.PageComponent.prototype.getGlobalCommands = function () {
    return [];
};

CUI.Page.PageComponent.prototype.canHandleCommand = function (commandId) {
    return false;
};

CUI.Page.PageComponent.prototype.handleCommand = function (commandId, properties, sequence) {
    return false;
};
