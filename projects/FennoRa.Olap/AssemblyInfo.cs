using C1.Util.Licensing;

// the suite's product (as in FennoRa): the designer's nag connector marks these controls
[assembly: C1ProductInfo("FR", "{BD14EF2E-DD88-41BD-B0A8-9803EE1A12B7}")]
