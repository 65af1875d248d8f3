/*
 * Abstract base for named catalog entries such as studios, holding a display name, a prefix, a
 * GUID, a license string and a list of license GUIDs. Derived classes set the first four through
 * protected setters. The constructor always creates the GUID list, and its setter is private, so
 * callers can change the list's contents but cannot replace it.
 */
using System;
using System.Collections.Generic;

namespace LorvoVik
{
    public abstract class ProductBase
    {
        // Member variables
        //
        private string _Name;
        private string _Prefix;
        private Guid _Guid;
        private string _Licenses;
        /// <summary>
        /// Never null after construction, because the constructor assigns a new empty list.
        /// </summary>
        private List<Guid> _LicenseGuids;

        // Properties
        //
        public string Name
        {
            get
            {
                return _Name;
            }
            protected set
            {
                _Name = value;
            }
        }
        public string Prefix
        {
            get
            {
                return _Prefix;
            }
            protected set
            {
                _Prefix = value;
            }
        }
        public Guid Guid
        {
            get
            {
                return _Guid;
            }
            protected set
            {
                _Guid = value;
            }
        }
        public string AdditionalLicenses
        {
            get
            {
                return _Licenses;
            }
            protected set
            {
                _Licenses = value;
            }
        }
        /// <summary>
        /// The getter hands out the live list, so callers that add or remove GUIDs change this
        /// object's state.
        /// </summary>
        public List<Guid> AdditionalLicenseGuids
        {
            get
            {
                return _LicenseGuids;
            }
            private set
            {
                _LicenseGuids = value;
            }
        }

        // Constructors
        //
        public ProductBase()
        {
            AdditionalLicenseGuids = new List<Guid>();
        }
    }
}
