using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace C1.Data
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class EMData
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal EMData()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("C1.Data.EMData", typeof(EMData).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string C1DataSource_DuplicateName
        {
            get { return ResourceManager.GetString("C1DataSource_DuplicateName", resourceCulture); }
        }

        internal static string C1DataSource_DuplicateViewName
        {
            get { return ResourceManager.GetString("C1DataSource_DuplicateViewName", resourceCulture); }
        }

        internal static string C1DataSourceBase_NoClientCache
        {
            get { return ResourceManager.GetString("C1DataSourceBase_NoClientCache", resourceCulture); }
        }

        internal static string C1DataSourceBase_NoEntitySetName
        {
            get { return ResourceManager.GetString("C1DataSourceBase_NoEntitySetName", resourceCulture); }
        }

        internal static string C1DataSourceBase_NoQuery
        {
            get { return ResourceManager.GetString("C1DataSourceBase_NoQuery", resourceCulture); }
        }

        internal static string ClientCache_ContextTypeAlreadyRegistered
        {
            get { return ResourceManager.GetString("ClientCache_ContextTypeAlreadyRegistered", resourceCulture); }
        }

        internal static string ClientCache_ContextTypeIsNotAssignableFromSpecified
        {
            get { return ResourceManager.GetString("ClientCache_ContextTypeIsNotAssignableFromSpecified", resourceCulture); }
        }

        internal static string ClientDb_InvalidEntityType
        {
            get { return ResourceManager.GetString("ClientDb_InvalidEntityType", resourceCulture); }
        }

        internal static string ClientView_IsFinal
        {
            get { return ResourceManager.GetString("ClientView_IsFinal", resourceCulture); }
        }

        internal static string ClientViewSource_AsLiveNotSupportedInVirtualMode
        {
            get { return ResourceManager.GetString("ClientViewSource_AsLiveNotSupportedInVirtualMode", resourceCulture); }
        }

        internal static string ClientViewSource_BaseViewMustBeClientView
        {
            get { return ResourceManager.GetString("ClientViewSource_BaseViewMustBeClientView", resourceCulture); }
        }

        internal static string ClientViewSource_ErrorInFilterDescriptors
        {
            get { return ResourceManager.GetString("ClientViewSource_ErrorInFilterDescriptors", resourceCulture); }
        }

        internal static string ClientViewSource_ErrorInSortDescriptors
        {
            get { return ResourceManager.GetString("ClientViewSource_ErrorInSortDescriptors", resourceCulture); }
        }

        internal static string ClientViewSource_GenericLoadException
        {
            get { return ResourceManager.GetString("ClientViewSource_GenericLoadException", resourceCulture); }
        }

        internal static string ClientViewSource_NoBaseView
        {
            get { return ResourceManager.GetString("ClientViewSource_NoBaseView", resourceCulture); }
        }

        internal static string ClientViewSource_OnlyInVirtualMode
        {
            get { return ResourceManager.GetString("ClientViewSource_OnlyInVirtualMode", resourceCulture); }
        }

        internal static string ClientViewSource_SortsAreMissing
        {
            get { return ResourceManager.GetString("ClientViewSource_SortsAreMissing", resourceCulture); }
        }

        internal static string ClientViewSource_WrongGroupDescriptor
        {
            get { return ResourceManager.GetString("ClientViewSource_WrongGroupDescriptor", resourceCulture); }
        }

        internal static string ControlHandler_DataSourceIsNotInitialized
        {
            get { return ResourceManager.GetString("ControlHandler_DataSourceIsNotInitialized", resourceCulture); }
        }

        internal static string ControlHandler_NoDataSource
        {
            get { return ResourceManager.GetString("ControlHandler_NoDataSource", resourceCulture); }
        }

        internal static string EF_EntityContainerNotFound
        {
            get { return ResourceManager.GetString("EF_EntityContainerNotFound", resourceCulture); }
        }

        internal static string EF_EntitySetNotFoundByName
        {
            get { return ResourceManager.GetString("EF_EntitySetNotFoundByName", resourceCulture); }
        }

        internal static string EF_EntitySetNotFoundByType
        {
            get { return ResourceManager.GetString("EF_EntitySetNotFoundByType", resourceCulture); }
        }

        internal static string EF_EntityTypeBaseNotFound
        {
            get { return ResourceManager.GetString("EF_EntityTypeBaseNotFound", resourceCulture); }
        }

        internal static string EF_EntityTypeMappingNotFound
        {
            get { return ResourceManager.GetString("EF_EntityTypeMappingNotFound", resourceCulture); }
        }

        internal static string EF_InvalidContextType
        {
            get { return ResourceManager.GetString("EF_InvalidContextType", resourceCulture); }
        }

        internal static string FilterDescriptor_CannotConvertValue
        {
            get { return ResourceManager.GetString("FilterDescriptor_CannotConvertValue", resourceCulture); }
        }

        internal static string FilterDescriptor_IsContainedInNull
        {
            get { return ResourceManager.GetString("FilterDescriptor_IsContainedInNull", resourceCulture); }
        }

        internal static string FilterDescriptor_IsNotSupported
        {
            get { return ResourceManager.GetString("FilterDescriptor_IsNotSupported", resourceCulture); }
        }

        internal static string FilterDescriptor_PropertyPathIsNull
        {
            get { return ResourceManager.GetString("FilterDescriptor_PropertyPathIsNull", resourceCulture); }
        }

        internal static string FilteredView_BadFilterKey
        {
            get { return ResourceManager.GetString("FilteredView_BadFilterKey", resourceCulture); }
        }

        internal static string FilteredView_ErrorInFilterKeyBindingPath
        {
            get { return ResourceManager.GetString("FilteredView_ErrorInFilterKeyBindingPath", resourceCulture); }
        }

        internal static string InvalidTransactionStateForOperation
        {
            get { return ResourceManager.GetString("InvalidTransactionStateForOperation", resourceCulture); }
        }

        internal static string ItemDoesntImplementINotifyPropertyChanged
        {
            get { return ResourceManager.GetString("ItemDoesntImplementINotifyPropertyChanged", resourceCulture); }
        }

        internal static string NoSyncContext
        {
            get { return ResourceManager.GetString("NoSyncContext", resourceCulture); }
        }

        internal static string Paging_ClientFilterNotSupported
        {
            get { return ResourceManager.GetString("Paging_ClientFilterNotSupported", resourceCulture); }
        }

        internal static string POCO_EntityCollectionExpected
        {
            get { return ResourceManager.GetString("POCO_EntityCollectionExpected", resourceCulture); }
        }

        internal static string PropertyChangingExpected
        {
            get { return ResourceManager.GetString("PropertyChangingExpected", resourceCulture); }
        }

        internal static string Ria_EntityQueryQueryIsNotNull
        {
            get { return ResourceManager.GetString("Ria_EntityQueryQueryIsNotNull", resourceCulture); }
        }

        internal static string Ria_EntityQueryWasMutated
        {
            get { return ResourceManager.GetString("Ria_EntityQueryWasMutated", resourceCulture); }
        }

        internal static string Ria_FailedToModifyQueryParameters
        {
            get { return ResourceManager.GetString("Ria_FailedToModifyQueryParameters", resourceCulture); }
        }

        internal static string RIA_InvalidContextType
        {
            get { return ResourceManager.GetString("RIA_InvalidContextType", resourceCulture); }
        }

        internal static string Ria_NoQueryName
        {
            get { return ResourceManager.GetString("Ria_NoQueryName", resourceCulture); }
        }

        internal static string Ria_QueryMethodNameNotFound
        {
            get { return ResourceManager.GetString("Ria_QueryMethodNameNotFound", resourceCulture); }
        }

        internal static string Ria_QueryMethodReturnValueIsNotQuery
        {
            get { return ResourceManager.GetString("Ria_QueryMethodReturnValueIsNotQuery", resourceCulture); }
        }

        internal static string Ria_QueryParameterExpected
        {
            get { return ResourceManager.GetString("Ria_QueryParameterExpected", resourceCulture); }
        }

        internal static string Ria_QueryParameterNamesMustBeUnique
        {
            get { return ResourceManager.GetString("Ria_QueryParameterNamesMustBeUnique", resourceCulture); }
        }

        internal static string Ria_QueryParametersIsNull
        {
            get { return ResourceManager.GetString("Ria_QueryParametersIsNull", resourceCulture); }
        }

        internal static string SnapshotCannotBeNull
        {
            get { return ResourceManager.GetString("SnapshotCannotBeNull", resourceCulture); }
        }

        internal static string Transactions_IsNotOpen
        {
            get { return ResourceManager.GetString("Transactions_IsNotOpen", resourceCulture); }
        }

        internal static string VirtualMode_GroupingNotSupported
        {
            get { return ResourceManager.GetString("VirtualMode_GroupingNotSupported", resourceCulture); }
        }

        internal static string VirtualView_DuplicateControlHandler
        {
            get { return ResourceManager.GetString("VirtualView_DuplicateControlHandler", resourceCulture); }
        }

        internal static string VirtualView_GroupingExists
        {
            get { return ResourceManager.GetString("VirtualView_GroupingExists", resourceCulture); }
        }

        internal static string VirtualView_InvalidFilter
        {
            get { return ResourceManager.GetString("VirtualView_InvalidFilter", resourceCulture); }
        }

        internal static string VirtualView_SortingMissing
        {
            get { return ResourceManager.GetString("VirtualView_SortingMissing", resourceCulture); }
        }
    }
}
