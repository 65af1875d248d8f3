using System;
using System.IO;

namespace C1ProjectUpdater
{
    /// <summary>
    /// Clears the read-only flag of a file (for instance one checked in to source control)
    /// for as long as the object lives, and sets it again when it is disposed.
    /// </summary>
    class ReadOnlyAccess : IDisposable
    {
        string _fileName;
        bool _wasReadOnly;

        public ReadOnlyAccess(string fileName)
        {
            _fileName = fileName;
            if (File.Exists(fileName))
            {
                FileAttributes atts = File.GetAttributes(fileName);
                _wasReadOnly = (atts & FileAttributes.ReadOnly) != 0;
                if (_wasReadOnly)
                {
                    File.SetAttributes(fileName, atts & ~FileAttributes.ReadOnly);
                }
            }
        }

        public void Dispose()
        {
            if (_wasReadOnly && File.Exists(_fileName))
            {
                File.SetAttributes(_fileName, File.GetAttributes(_fileName) | FileAttributes.ReadOnly);
            }
            _wasReadOnly = false;
        }
    }
}
