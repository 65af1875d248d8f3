/*
 * Reacts to the viewer's property changes by clamping scroll offsets, rescaling the scroll
 * position on zoom, blanking blackout words in the source text, rebuilding the list of search
 * hits, and stepping zoom through FixedZooms. Most handlers end in UpdateCommands, which
 * re-queries CanExecute on every command made by CreateCommand, so toolbar buttons follow the
 * page, zoom and find state. UpdateContent puts the document source's content element into the
 * template's content panel; OnApplyTemplate calls InitializeContentPart only once that panel has
 * been found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FennoRa;
using FennoRa.PdfViewer.Resources;

namespace FennoRa.PdfViewer
{
    public partial class C1PdfViewer
    {
        #region private methods

        #region public methods

        /// <summary>
        /// Updates the content and attaches a <see cref="C1ContextMenu"/> with a copy command.
        /// </summary>
        private void InitializeContentPart()
        {
            UpdateContent();

            string copyHeader = FennoRa_PdfViewer.Copy;

            C1MenuItem copyMenuItem = new C1MenuItem
            {
                Header = copyHeader,
            };
            copyMenuItem.Click += (sender, e) => this.ClipboardCopy();

            // The context menu offers one item, which copies the current selection through
            // ClipboardCopy.
            C1ContextMenuService.SetContextMenu(_elementContent, new C1ContextMenu { Items = { copyMenuItem } });
        }

        #endregion
        #endregion

        #region dependency properties

        #region handlers

        private void OnHorizontalOffsetChanged(double old)
        {
            // Clamps into [0, ScrollableWidth]; for example, -20 with a ScrollableWidth of 500
            // becomes 0. The re-entrant change sees an in-range value and leaves it as is.
            this.HorizontalOffset = Math.Min(Math.Max(this.HorizontalOffset, 0), ScrollableWidth);
        }

        private void OnVerticalOffsetChanged(double old)
        {
            this.VerticalOffset = Math.Min(Math.Max(this.VerticalOffset, 0), ScrollableHeight);
        }

        private void OnPageNumberChanged(int old)
        {
            UpdateCommands();
        }

        private void OnPageCountChanged(int old)
        {
            UpdateCommands();
        }

        private void OnIsFlowingChanged(bool old)
        {
            UpdateCommands();
        }

        private void OnBlackoutWordsChanged(string[] old)
        {
            PdfDocumentSource src = this.DocSource as PdfDocumentSource;

            if (src == null)
            {
                return;
            }

            if (this.BlackoutWords != null)
            {
                src.ReplaceBlackoutwords(this.BlackoutWords);
                for (int i = 0; i < this.BlackoutWords.Length; i++)
                {
                    // Each word is replaced case-insensitively by the same number of spaces, so
                    // _text keeps its length and character positions do not shift. Regex.Escape
                    // makes the word match literally.
                    src._text = Regex.Replace(src._text, Regex.Escape(this.BlackoutWords[i]), new string(' ', this.BlackoutWords[i].Length), RegexOptions.IgnoreCase);
                } 
            }
        }

        private void OnZoomChanged(double old)
        {
            const double _delta = 0.0001;

            // The guard on old avoids dividing by a zero or near-zero previous zoom.
            if (DocSource != null &&
                old > _delta)
            {
                // Scaling by the zoom ratio keeps the same document point at the viewport edge: an
                // offset of 300 at zoom 1 becomes 600 at zoom 2.
                DocSource.ScrollPresenter.VerticalOffset *= Zoom/old;
                DocSource.ScrollPresenter.HorizontalOffset *= Zoom / old;
            }
            UpdateCommands();
        }

        private void OnViewModeChanged(ViewMode old)
        {
            UpdateCommands();
        }

        private void OnFindTextChanged(string old)
        {
            if (_source == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(FindText))
            {
                FindNumber = FindCount = 0;
                _findNumberOfPageList = 0;
                _findIndexes.Clear();

                UpdateCommands();
                // Collapses the selection to a caret at its start, which removes the previous
                // hit's highlight.
                _source.Select(_source.SelectionStart, 0);
                return;
            }

            var text = _source.Text;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            _findIndexes.Clear();

            var comp = StringComparison.OrdinalIgnoreCase;
            // Collects the start of every case-insensitive match. Resuming at ind + 1 also counts
            // overlapping hits, so "aa" in "aaa" gives 0 and 1.
            var ind = text.IndexOf(FindText, 0, comp);
            while (ind >= 0)
            {
                _findIndexes.Add(ind);
                ind = text.IndexOf(FindText, ind + 1, comp);
            }

            // Search starts from the selection when text is selected, otherwise from the first
            // visible position. If no hit lies at or after it, found stays 0, which wraps to the
            // first hit.
            var startSearch = _source.SelectionLength > 0 ? _source.SelectionStart : _source.ViewportStart;
            var found = 0;
            for (int i = 0; i < _findIndexes.Count; i++)
            {
                if (_findIndexes[i] >= startSearch)
                {
                    found = i;
                    break;
                }
            }

            _findNumberOfPageList = 0;
            if (_findIndexes.Count > 0)
            {
                // FindNumber is 1-based, and 0 means there is no hit.
                FindNumber = found + 1;
                _source.Select(_findIndexes[found], FindText.Length);
            }
            else
            {
                FindNumber = 0;
                _source.Select(_source.SelectionStart, 0);
            }

            FindCount = _findIndexes.Count;
            UpdateCommands();
        }
        #endregion

        private void UpdateContent()
        {
            if (_elementContent == null)
                return;
            // select the content
            if (DocSource == null)
            {
                _elementContent.Children.Clear();
            }
            else if (!_elementContent.Children.Contains(DocSource.Content))
            {
                // An element can have only one visual parent, so the content is detached from its
                // previous panel before being added here.
                var parentElement = VisualTreeHelper.GetParent(DocSource.Content) as Panel;
                if (parentElement != null)
                {
                    parentElement.Children.Remove(DocSource.Content);
                }

                _elementContent.Children.Clear();
                _elementContent.Children.Add(DocSource.Content);
            }
        }

        private void UpdateCommands()
        {
            foreach (DelegateCommand command in _commands)
            {
                command.OnCanExecuteChanged();
            }
        }

        private void IncreaseZoom()
        {
            if (DocSource == null)
            {
                return;
            }

            ViewMode = ViewMode.Normal;

            double value;
            // Picks the smallest fixed zoom strictly above the current one, so 1.1 becomes 1.25.
            foreach (double fixedZoom in FixedZooms)
            {
                value = fixedZoom;
                if (value > Zoom)
                {
                    Zoom = value;
                    DocSource.ContinueLayout();
                    return;
                }
            }
            // Reached when the zoom is already at or above 8, and clamps it to the largest fixed
            // value.
            Zoom = FixedZooms.Last();
            DocSource.ContinueLayout();
        }

        private void DecreaseZoom()
        {
            if (DocSource == null)
            {
                return;
            }

            ViewMode = ViewMode.Normal;

            double value;
            // Walks FixedZooms from largest to smallest to find the largest value strictly below
            // the current one, so 1.1 becomes 1.
            foreach (double fixedZoom in FixedZooms.AsEnumerable().Reverse())
            {
                value = fixedZoom;
                if (value < Zoom)
                {
                    Zoom = value;
                    DocSource.ContinueLayout();
                    return;
                }
            }
            // Reached when the zoom is at or below 0.25, and clamps it to the smallest fixed
            // value.
            Zoom = FixedZooms.First();
            DocSource.ContinueLayout();
        }
        #endregion
    }
}
