using System.Diagnostics;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// Record type codes of the BIFF8 binary workbook format; each code is written as the 16-bit
    /// header of its record.
    /// </summary>
    enum BiffCode : ushort
    {
        /// <summary>
        /// A stream begins with a BOF record and ends with an EOF record.
        /// </summary>
        BOF                         = 0x0809,
        EOF                         = 0x000A,

        FONT                        = 0x0031,
        FORMAT                      = 0x041E,
        STYLE                       = 0x0293,
        XF                          = 0x00E0,

        SST                         = 0x00FC,
        /// <summary>
        /// A CONTINUE record carries on the data of the record before it when that data goes past
        /// the record size limit.
        /// </summary>
        CONTINUE                    = 0x003C,

        BOUNDSHEET                  = 0x0085,
        DIMENSIONS                  = 0x0200,
        DEFROWHEIGHT                = 0x0225,
        DEFCOLWIDTH                 = 0x0055,
        STANDARDWIDTH               = 0x0099,
        ROWINFO                     = 0x0208,
        COLINFO                     = 0x007D,

        LABELSST                    = 0x00FD,
        NUMBER                      = 0x0203,
        RK                          = 0x027E,
        MULRK                       = 0x00BD,
        MULBLANK                    = 0x00BE,
        FORMULA                     = 0x0006,
        SHRFMLA                     = 0x04BC,
        ARRAY                       = 0x0221,
        TABLE                       = 0x0236,
        BLANK                       = 0x0201,
        BOOLERR                     = 0x0205,
        LABEL                       = 0x0204,

        PALETTE                     = 0x0092,
        STRINGRESULT                = 0x0207,
        MERGEDCELLS                 = 0x00E5,
        HLINK                       = 0x01B8,
        WRITEACCESS                 = 0x005C,
        PROTECT                     = 0x0012,
        OBJECTPROTECT               = 0x0063,
        SCENPROTECT                 = 0x00DD,
        PRINTHEADERS                = 0x002A,
        PRINTGRIDLINES              = 0x002B,
        GRIDSET                     = 0x0082,
        HEADER                      = 0x0014,
        FOOTER                      = 0x0015,
        HCENTER                     = 0x0083,
        VCENTER                     = 0x0084,
        WSBOOL                      = 0x0081,
        LEFTMARGIN                  = 0x0026,
        RIGHTMARGIN                 = 0x0027,
        TOPMARGIN                   = 0x0028,
        BOTTOMMARGIN                = 0x0029,
        SETUP                       = 0x00A1,
        SCL                         = 0x00A0,

        CFEX                        = 0x087B,
        XFCRC                       = 0x087C,
        XFEXT                       = 0x087D,

        STYLEEXT                    = 0x0892,

        THEME                       = 0x0896,

        WINDOW1                     = 0x003D,
        WINDOW2                     = 0x023E,

        SELECTION                   = 0x001D,
        PANE                        = 0x0041,

        FILEPASS                    = 0x002F,
        PASSWORD                    = 0x0013,

        SUPBOOK                     = 0x01AE,
        EXTERNCOUNT                 = 0x0016,
        EXTERNSHEET                 = 0x0017,
        EXTERNNAME                  = 0x0023,
        XCT                         = 0x0059,
        CRN                         = 0x005A,
        NAME                        = 0x0018,
        NAMECOMMENT                 = 0x0894,
        AUTOFILTER                  = 0x009E,
        AUTOFILTERINFO              = 0x009D,
        FILTERMODE                  = 0x009B,

        MSODRAWINGGROUP             = 0x00EB,
        MSODRAWING                  = 0x00EC,
        MSODRAWINGSELECTION         = 0x00ED,
        MSODRAWINGEX                = 0x0866,

        IMDATA                      = 0x007f,
        OBJ                         = 0x005d,
        TXO                         = 0x01b6,
        NOTE                        = 0x001c,
        QUICKTIP                    = 0x0800,
        QUERYTABLE                  = 0x0878,

        // Conditional Formatting
        CONDFMT                     = 0x01B0,
        CF                          = 0x01B1,

        VERTICALPAGEBREAK           = 0x001A,
        HORIZONTALPAGEBREAK         = 0x001B,
        CALCMODE                    = 0x000D,
        GUTS                        = 0x0080,

        // VS Excel binary format
        UNK_1                       = 0x01C0,
        UNK_2                       = 0x01C1,
        UNK_4                       = 0x0805,

        BOOKEXT                     = 0x0863,

        // XML Excel binary format
        UNK_XML_BOOK_2              = 0x0876,
        UNK_XML_SHEET_STYLE         = 0x0877,
        UNK_XML_SHEET_1             = 0x0871,
        UNK_XML_SHEET_2             = 0x0872,
        UNK_XML_SHEET_3             = 0x0874,
        UNK_XML_SHEET_4             = 0x0875,

        // DB Excel binary format
        UNK_DB_SHEET_1              = 0x00CD,
        UNK_DB_SHEET_2              = 0x00DC,
        UNK_DB_SHEET_3              = 0x01AD,
        UNK_DB_SHEET_4              = 0x0802,
        UNK_DB_SHEET_5              = 0x0803,
        UNK_DB_SHEET_6              = 0x0804,
        UNK_DB_SHEET_7              = 0x0806,
        UNK_DB_SHEET_8              = 0x0807,
        UNK_DB_SHEET_9              = 0x080A,

        SHEETEXT                    = 0x0862,
        DATEMODE                    = 0x0022,
    }
}
