using System;
using System.Web.UI;

namespace C1.Web.iPhone
{
    /// <summary>
    /// Represents the base class for IStateManager's implements and found to be
    /// useful as a template for creating objects that 
    /// need control state.
    /// </summary>
    public abstract class C1BaseStateManager: IStateManager
    {
        private StateBag _viewState;
        /// <summary>
        /// Tracking can begin before the StateBag exists. The flag records this so that a bag
        /// created later starts tracking straight away.
        /// </summary>
        private bool _isTracking;

        public C1BaseStateManager()
        {
        }

        /// <summary>
        /// Gets a value indicating whether the server control is tracking view-state changes.
        /// </summary>
        protected bool IsTrackingViewState
        {
            get
            {
                return _isTracking;
            }
        }

        /// <summary>
        /// Gets a dictionary of state information that allows you to save and restore
        /// the view state of a server control across multiple requests for the same page.
        /// </summary>
        protected StateBag ViewState
        {
            get
            {
                // The bag is created lazily. Reading ViewState always allocates it, so read
                // _viewState directly wherever "no state" has to stay null.
                if (_viewState == null)
                {
                    // create new StateBag
                    _viewState = new StateBag();

                    // track state changes
                    if (this.IsTrackingViewState)
                    {
                        ((IStateManager)this._viewState).TrackViewState();
                    }
                }
                return _viewState;
            }
        }

        /// <summary>
        /// Marks the server control as dirty so its view state is 
        /// persisted across page requests.
        /// </summary>
        protected virtual internal void SetDirty()
        {
            // Nothing is marked when no bag has been created yet, so there is no state to persist.
            if (_viewState != null)
            {
                // mark viewstate as dirty
                _viewState.SetDirty(true);
            }
        }

        /// <summary>
        /// Restores view-state information from a previous page request that 
        /// was saved by the <see cref="SaveViewState">SaveViewState</see> method.
        /// </summary>
        /// <param name="savedState">
        /// An <b>Object</b> that represents the control state to be restored.
        /// </param>
        protected virtual void LoadViewState(Object savedState)
        {
            // Loading goes through the ViewState property, which creates the bag when it is
            // missing. A null savedState leaves the object unchanged.
            if (savedState != null)
            {
                ((IStateManager)this.ViewState).LoadViewState(savedState);
            }
        }

        /// <summary>
        /// Saves any server control view-state changes that 
        /// have occurred since the time the page was posted back to the server.
        /// </summary>
        /// <returns>
        /// Returns the server control's current view state. If there is no 
        /// view state associated with the control, it returns a null reference 
        /// (Nothing in Visual Basic).
        /// </returns>
        protected virtual Object SaveViewState()
        {
            // No bag means nothing was ever set. Returning null here avoids creating a bag just to
            // save it.
            if (_viewState == null)
            {
                return null;
            }
            return ((IStateManager)this._viewState).SaveViewState();
        }

        /// <summary>
        /// Instructs the server control to track changes made to its view state so they 
        /// can be stored in the <see cref="ViewState">ViewState</see> property.
        /// </summary>
        protected virtual void TrackViewState()
        {
            // The flag is set before the bag check, so a bag created later by the ViewState getter
            // also tracks changes.
            _isTracking = true;
            if (_viewState != null)
            {
                ((IStateManager)this._viewState).TrackViewState();
            }
        }

        #region IStateManager members
        /// <summary>
        /// Gets a value indicating whether a server control is tracking its view state changes.
        /// </summary>
        bool IStateManager.IsTrackingViewState
        {
            get
            {
                return IsTrackingViewState;
            }
        }

        /// <summary>
        /// Restores view-state information from a previous page request 
        /// that was saved by the <see cref="SaveViewState">SaveViewState</see> method.
        /// </summary>
        /// <param name="savedState">
        /// An <see cref="Object">Object</see> that represents the control state to be restored.
        /// </param>
        void IStateManager.LoadViewState(Object savedState)
        {
            LoadViewState(savedState);
        }

        /// <summary>
        /// Saves any server control view-state changes that have 
        /// occurred since the time the page was posted back to the server.
        /// </summary>
        /// <returns>
        /// Returns the server control's current view state. If there is no 
        /// view state associated with the control, it returns a null reference 
        /// (Nothing in Visual Basic).
        /// </returns>
        object IStateManager.SaveViewState()
        {
            return SaveViewState();
        }

        /// <summary>
        /// Instructs the server control to track changes made to its view state so 
        /// that these changes can be stored as part of view state.
        /// </summary>
        void IStateManager.TrackViewState()
        {
            TrackViewState();
        }
        #endregion
    } // end of class C1BaseStateManager.
}
