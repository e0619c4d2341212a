// Stand-in for SharePoint's client init script (SharePoint cannot run here): navigation,
// script-on-demand and the status bar.
function STSNavigate(url) {
    window.location.href = url;
}

function ExecuteOrDelayUntilScriptLoaded(func, scriptName) {
    func();
}

var SP = SP || {};

SP.SOD = {
    executeFunc: function (scriptKey, typeName, func) {
        func();
    }
};

SP.UI = SP.UI || {};

SP.UI.Status = {
    lastId: 0,
    addStatus: function (title, html, atBeginning) {
        var bar = document.getElementById('pageStatusBar');
        var status = document.createElement('div');
        status.id = 'status_' + (++SP.UI.Status.lastId);
        status.innerHTML = '<b>' + title + '</b>: ' + html;
        if (atBeginning) {
            bar.insertBefore(status, bar.firstChild);
        } else {
            bar.appendChild(status);
        }
        return status.id;
    },
    setStatusPriColor: function (statusId, color) {
        document.getElementById(statusId).style.backgroundColor = color;
    }
};
