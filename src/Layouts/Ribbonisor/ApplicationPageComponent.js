// Page component of the Ribbonisor settings forms: it hands the ribbon the page's own commands
// (getGlobalCommands, commandEnabled and handleCommand, which the forms register).
var RibbonisorApp = RibbonisorApp || {};

RibbonisorApp.PageComponent = function () {
    CUI.Page.PageComponent.call(this);
};
RibbonisorApp.PageComponent.prototype = Object.create(CUI.Page.PageComponent.prototype);

RibbonisorApp.PageComponent.prototype.getGlobalCommands = function () {
    return getGlobalCommands();
};

RibbonisorApp.PageComponent.prototype.canHandleCommand = function (commandId) {
    return commandEnabled(commandId);
};

RibbonisorApp.PageComponent.prototype.handleCommand = function (commandId, properties, sequence) {
    return handleCommand(commandId, properties, sequence);
};

RibbonisorApp.PageComponent.initialize = function () {
    SP.Ribbon.PageManager.get_instance().addPageComponent(new RibbonisorApp.PageComponent());
};
