using System.Windows;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Listener interface for collection changed event.
    /// </summary>
    internal interface ICollectionChangedListener
    {
        /// <summary>
        /// Used by VisualIntervalGroupsPresenter, which passes itself to
        /// WeakCollectionChangedListener.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
    }

    /// <summary>
    /// Listener interface for items changed event.
    /// </summary>
    internal interface IItemsChangedListener
    {
        /// <summary>
        /// Called by WeakItemsChangedListener only while the implementer is still reachable. The
        /// sender is the ItemContainerGenerator.
        /// </summary>
        void OnItemsChanged(object sender, ItemsChangedEventArgs args);
    }

    /// <summary>
    /// Listener interface for property changed event.
    /// </summary>
    internal interface IPropertyChangedListener
    {
        /// <summary>
        /// Called by WeakPropertyChangedListener only while the implementer is still reachable.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs args);
    }

    #region Multi-objects support

    /// <summary>
    /// Interface for the common logic between cover panes.
    /// </summary>
    internal interface ICoverElementsPane
    {
        /// <summary>
        /// Gets an object that represents the kind of content represented by this pane - e.g. schedule appointments.
        /// </summary>
        object ContentKind { get; }

        object Owner { get; set; }

        string PaneName { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this pane is 'dirty' and needs to be re-created piece 
        /// that covers the host panel items.
        /// </summary>
        bool IsDirty { get; set; }

        UIElement CoordinatesRoot { get; }

        /// <summary>
        /// Posts a list of objects to be handled by the pane.
        /// </summary>
        void SetData(IList<KeyValuePair<object, IList<FrameworkElement>>> data);

        /// <summary>
        /// Called by the pane host to update the UI for the data object, i.e. to change position and/or size of the chunk.
        /// </summary>
        void UpdateObjectUI(object dataObject, IList<FrameworkElement> coveredElements);

        /// <summary>
        /// Gets a registry of the elements covered by the pane item's parts, as well as their original parents.
        /// </summary>
        CoveredElementsCollection CoveredElements { get; }


        IList GetChunksDataContexts();

        void FinishDataObjectAction();

        /// <summary>
        /// Receives both the pane the data object leaves and the pane it enters, so one action can
        /// span panes.
        /// </summary>
        void ContinueDataObjectAction(object dataObject, ICoverElementsPane oldPane, ICoverElementsPane newPane);

        bool IsPaneElement(FrameworkElement element);

        void CancelDataObjectAction();
        void UpdateHostElements();
        List<FrameworkElement> HostElementsList { get; }
    }

    /// <summary>
    /// Interface for the cover element panes host - in this case a Silverlight Panel.
    /// </summary>
    internal interface ICoverPaneHost
    {
        /// <summary>
        /// Panes join and leave the host through Register and Unregister. GetRegisteredPanes
        /// returns the current set.
        /// </summary>
        void Register(ICoverElementsPane pane);
        void Unregister(ICoverElementsPane pane);
        /// <summary>
        /// Builds the data context for one chunk from the base data object and the elements that
        /// chunk covers.
        /// </summary>
        object GetChunkDataContext(ICoverElementsPane pane, object baseDataObject, ICollection<FrameworkElement> coveredElements);
        DataTemplate GetChunkDataTemplate(CoverElementChunk chunk);
        void RequestRefresh(ICoverElementsPane pane);
        /// <summary>
        /// The action is a CoverPaneChunkActionEnum value. finishAction tells the host whether this
        /// call ends the action.
        /// </summary>
        void ProcessDataObjectAction(ICoverElementsPane pane, object dataObject, CoverPaneChunkActionEnum action, Point newPoint, bool finishAction);
        bool IsValidDragPoint(Point point, ICoverElementsPane pane, CoverPaneChunkActionEnum action);
        void CancelDataObjectAction(object dataObject);
        bool CheckForExternalDragging(System.Windows.Input.MouseEventArgs e, object dataObject);
        IList<ICoverElementsPane> GetRegisteredPanes();
    }

    #endregion

}
