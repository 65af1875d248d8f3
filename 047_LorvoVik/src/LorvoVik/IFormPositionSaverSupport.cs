#nullable disable

namespace LorvoVik {
    //
    // Summary:
    //     Enable a form to be notified about the creation of the FormPositionSaver class.
    internal interface IFormPositionSaverSupport {
        // Summary:
        //     Called by the FormPositionSaver class at the creation phase. We
        //     can keep a reference of the saver to perform the save on the form closing.
        // Parameters:
        //   saver:
        //     Saver
        void SetSaver(FormPositionSaver saver);
    }
}
