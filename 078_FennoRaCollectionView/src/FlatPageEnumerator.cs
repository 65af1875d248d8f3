/*
 * Enumerates the view's items by index, from 0 up to the view's Count, reading each through the
 * view's indexer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;


namespace FennoRa.CollectionView
{
    // enumerator for non-grouped pagination.
    internal class FlatPageEnumerator : IEnumerator<object>
    {
        private readonly C1CollectionView _cv;

        private object _current;

        private int _idx = -1;

        public FlatPageEnumerator(C1CollectionView cv)
        {
            _cv = cv;
        }

        #region IEnumerator<object> Members

        public void Reset()
        {
            _current = null;
            _idx = -1;
        }

        public object Current
        {
            get
            {
                return _current;
            }
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        #endregion
        /// <summary>
        /// A value of -2 marks an ended enumeration, so later calls keep returning false until
        /// Reset sets the index back to -1; Count is re-read on every step.
        /// </summary>
        public bool MoveNext()
        {
            if (_idx == -2)
            {
                return false;
            }

            if (++_idx < _cv.Count)
            {
                _current = _cv[_idx];
                return true;
            }
            else
            {
                _idx = -2;
                return false;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose only resets the position, so the enumerator can be used again afterwards.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            Reset();
        }

        #endregion
    }

}
