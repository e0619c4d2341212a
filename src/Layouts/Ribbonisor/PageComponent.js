// Page component of the configured list buttons: it hands the ribbon the commands that the page
// analyser registers (getRibbonisorCommands, commandEnabledRibbonisor and handleCommand).
var Ribbonisor = Ribbonisor || {};

Ribbonisor.PageComponent = function () {
    CUI.Page.PageComponent.call(this);
};
Ribbonisor.PageComponent.prototype = Object.create(CUI.Page.PageComponent.prototype);

Ribbonisor.PageComponent.prototype.getGlobalCommands = function () {
    return getRibbonisorCommands();
};

Ribbonisor.PageComponent.prototype.canHandleCommand = function (commandId) {
    return commandEnabledRibbonisor(commandId);
};

Ribbonisor.PageComponent.prototype.handleCommand = function (commandId, properties, sequence) {
    return handleCommand(commandId, properties, sequence);
};

Ribbonisor.PageComponent.initialize = function () {
    SP.Ribbon.PageManager.get_instance().addPageComponent(new Ribbonisor.PageComponent());
};
