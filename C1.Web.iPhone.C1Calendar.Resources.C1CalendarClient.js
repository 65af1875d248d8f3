// Client script of the C1Calendar control.
Type.registerNamespace('C1.Web.iPhone.C1Calendar');
C1.Web.iPhone.defineControl('C1.Web.iPhone.C1Calendar.C1Calendar', {
    // the server reads DisplayDate, SelectedDates and LastSelDate from the state
    onPreviousNavButtonClick: function () { this._navigate(-1); },
    onNextNavButtonClick: function () { this._navigate(1); },
    _navigate: function (months) {
        var d = this._parse(this.getProperty('DisplayDate'));
        this.setProperty('DisplayDate', this._format(new Date(d.getFullYear(), d.getMonth() + months, 1)));
        this.postBack();
    },
    // a day cell carries its date as year,month(0-based),day; daytype's bits 2, 4, 32 and 128
    // mark other-month, out-of-range, disabled and gap days
    onDayClicked: function (cell) {
        var daytype = parseInt(cell.getAttribute('daytype'), 10) || 0;
        if (daytype & (2 | 4 | 32 | 128)) return;
        var parts = cell.getAttribute('date').split(',');
        var date = this._format(new Date(parts[0], parts[1], parts[2]));
        this.setProperty('SelectedDates', [{ Date: date }]);
        this.setProperty('LastSelDate', date);
        Sys.UI.DomElement.addCssClass(cell, 'SelectedDay');
        if (this.getProperty('AutoPostBack')) this.postBack();
    },
    _pad: function (n, digits) { n = '' + n; while (n.length < digits) n = '0' + n; return n; },
    // the server's date form: yyyy-MM-ddTHH:mm:ss:fffZ
    _format: function (d) {
        return this._pad(d.getFullYear(), 4) + '-' + this._pad(d.getMonth() + 1, 2) + '-' + this._pad(d.getDate(), 2) + 'T00:00:00:000Z';
    },
    _parse: function (text) {
        var m = /^(\d+)-(\d+)-(\d+)/.exec(text || '');
        return m ? new Date(m[1], m[2] - 1, m[3]) : new Date();
    }
});
if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
