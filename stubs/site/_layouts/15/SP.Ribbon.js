// Stand-in for SharePoint's client ribbon page manager (SharePoint cannot run here): it hands a
// command to the page component that offers it, when that component can handle it now.
var SP = SP || {};
SP.Ribbon = SP.Ribbon || {};

SP.Ribbon.PageManager = function () {
    this.components = [];
};

SP.Ribbon.PageManager.get_instance = function () {
    if (!SP.Ribbon.PageManager.instance) {
        SP.Ribbon.PageManager.instance = new SP.Ribbon.PageManager();
    }
    return SP.Ribbon.PageManager.instance;
};

SP.Ribbon.PageManager.prototype.addPageComponent = function (component) {
    this.components.push(component);
};

SP.Ribbon.PageManager.prototype.executeRootCommand = function (commandId, properties) {
    for (var i = 0; i < this.components.length; i++) {
        var component = this.components[i];
        if (component.getGlobalCommands().indexOf(commandId) >= 0) {
            return component.canHandleCommand(commandId) ? component.handleCommand(commandId, properties, 0) : false;
        }
    }
    return false;
};
