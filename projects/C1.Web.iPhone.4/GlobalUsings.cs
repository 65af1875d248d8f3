// the controls' description and category attributes are C1.Util.Localization's
global using C1.Util.Localization;
