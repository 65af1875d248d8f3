// Client framework of the controls: the base class of the client objects and the helpers
// that the server's startup scripts call.
Type.registerNamespace('C1.Web.iPhone');

C1.Web.iPhone.C1ThemeHelper = {
    // adds the style sheet link of a control that was rendered by a partial update
    registerRunTimeStyleSheet: function (url, id) {
        if (document.getElementById(id)) return;
        var link = document.createElement('link');
        link.id = id;
        link.rel = 'stylesheet';
        link.type = 'text/css';
        link.href = url.replace(/&amp;/g, '&');
        (document.getElementsByTagName('head')[0] || document.body).appendChild(link);
    }
};

// The base of the client objects. The control's state is the JSON of its hidden field
// (<id>__jsonserverstate); a change writes it back, and a server event is added to the
// state's "__events" list, which the server reads on the next post back.
C1.Web.iPhone.C1ControlBase = function (element) {
    C1.Web.iPhone.C1ControlBase.initializeBase(this, [element]);
    this._cacheKey = null;
    this._cacheHtml = null;
    this._cacheImages = null;
};

C1.Web.iPhone.C1ControlBase.prototype = {
    get_cacheKey: function () { return this._cacheKey; },
    set_cacheKey: function (value) { this._cacheKey = value; },
    get_cacheHtml: function () { return this._cacheHtml; },
    set_cacheHtml: function (value) { this._cacheHtml = value; },
    get_cacheImages: function () { return this._cacheImages; },
    set_cacheImages: function (value) {
        this._cacheImages = value;
        for (var i = 0; value && i < value.length; i++) {
            new Image().src = value[i].replace(/&amp;/g, '&');
        }
    },

    get_stateField: function () { return $get(this.get_id() + '__jsonserverstate'); },
    get_state: function () {
        var field = this.get_stateField();
        return field && field.value ? Sys.Serialization.JavaScriptSerializer.deserialize(field.value) : {};
    },
    set_state: function (state) {
        var field = this.get_stateField();
        if (field) field.value = Sys.Serialization.JavaScriptSerializer.serialize(state);
    },
    getProperty: function (name) { return this.get_state()[name]; },
    setProperty: function (name, value) {
        var state = this.get_state();
        state[name] = value;
        this.set_state(state);
    },

    // calls the client handler named by a property (a function name or script)
    callClientHandler: function (name, args) {
        var handler = this.getProperty(name);
        if (!handler) return true;
        var cancelArgs = { cancel: false };
        var fn = window[handler];
        if (typeof fn === 'function') {
            fn.apply(this, [this.get_element()].concat(args || []).concat([cancelArgs]));
        } else {
            new Function('cancelArgs', handler).call(this.get_element(), cancelArgs);
        }
        return !cancelArgs.cancel;
    },

    // notes a server event; posts the form back when asked to
    raiseServerEvent: function (name, postBack) {
        var state = this.get_state();
        state.__events = state.__events || [];
        state.__events.push(name);
        this.set_state(state);
        if (postBack) this.postBack();
    },
    postBack: function () {
        var form = this.get_element();
        while (form && form.tagName !== 'FORM') form = form.parentNode;
        if (form) form.submit();
    },

    // adds a click (or touch) handler to an element of the control
    addClick: function (element, handler) {
        if (!element) return;
        $addHandler(element, 'click', Function.createDelegate(this, handler));
    },

    dispose: function () {
        var element = this.get_element();
        if (element) $clearHandlers(element);
        C1.Web.iPhone.C1ControlBase.callBaseMethod(this, 'dispose');
    }
};
C1.Web.iPhone.C1ControlBase.registerClass('C1.Web.iPhone.C1ControlBase', Sys.UI.Control);

// Defines a control's client class on the base; members add to or override the base's.
C1.Web.iPhone.defineControl = function (typeName, members) {
    var type = function (element) { type.initializeBase(this, [element]); };
    type.prototype = members || {};
    var names = typeName.split('.'), ns = window;
    for (var i = 0; i < names.length - 1; i++) ns = ns[names[i]] = ns[names[i]] || {};
    ns[names[names.length - 1]] = type;
    type.registerClass(typeName, C1.Web.iPhone.C1ControlBase);
    return type;
};

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
