using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// Contains common data for all decorators.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class GaugeDrawingContext
    {
        /// <summary>
        /// Gets or sets the gauge.
        /// </summary>
        /// <value>The gauge.</value>
        public C1Gauge Gauge { get; set; }

        /// <summary>
        /// Gets or sets the actual size of the gauge.
        /// </summary>
        /// <value>The actual size of the gauge.</value>
        public Size ActualSize
		{
            get
            {
                return this._actualSize;
            }
            set
            {
                // Compares width and height only, so assigning an equal size neither stores a new
                // value nor raises LayoutChanged.
                if (this._actualSize.Width != value.Width || this._actualSize.Height != value.Height)
                {
                    this._actualSize = value;
                    // Raising here also flushes any pending elements, so a size change is one of
                    // the points at which queued decorator elements get placed.
                    this.OnLayoutChanged();
                }
            }
        }
        
        /// <summary>
        /// Occurs when decorator layout was changed.
        /// </summary>
        public event EventHandler<GaugeLayoutChangedEventArgs> LayoutChanged;
        
        /// <summary>
        /// Raises the <see cref="LayoutChanged"/> event.
        /// </summary>
        public void OnLayoutChanged()
        {
            // add pending elements.
            foreach (var item in new List<FrameworkElement>(this._pendingElementsToAdd))
            {
                // Iterates a copy because AddElement removes the item from the pending list once
                // it is placed; while the decorator layer is still null the item stays pending.
                this.AddElement(item);
            }

            // Pending elements are placed before subscribers run, so handlers see decorator
            // elements already in their layers when a layer exists.
            if (this.LayoutChanged != null)
            {
                this.LayoutChanged(this, new GaugeLayoutChangedEventArgs());
            }
        }

		/// <summary>
        /// Gets or sets the size that was used to design the gauge.
        /// </summary>
        /// <value>The size that was used to design the gauge.</value>
        public Size DesignSize { get; set; }

        /// <summary>
        /// Gets the resizing transform.
        /// </summary>
        /// <value>The resizing transform.</value>
        public ScaleTransform ResizingTransform
        {
            get
            {
                // A new transform is built on every read; callers that assign it get the ratio at
                // that moment. For design 200x100 and actual 300x300, ScaleX = 1.5 and ScaleY = 3.
                // A zero design dimension gives a scale of 0 on that axis instead of a division by
                // zero.
                return new ScaleTransform()
                {
                    ScaleX = (this.DesignSize.Width != 0) ? this.ActualSize.Width / this.DesignSize.Width : 0,
                    ScaleY = (this.DesignSize.Height != 0) ? this.ActualSize.Height / this.DesignSize.Height : 0,
                };
            }
        }
        
        /// <summary>
        /// Resets this instance.
        /// </summary>
        internal void Reset()
        {
            // Marks every decorator as resetting for the whole rebuild, so ShowVisual reloads
            // templates even where content already exists.
            foreach (var decorator in this.Gauge.Decorators)
            {
                decorator.IsResetting = true;
            }

            // 1. make sure that element decorators layer structure is fixed properly.
            this.FixDecoratorPanels();
            
            // 2. add all elements to the pending elements to add collection to readd them.
            this._pendingElementsToAdd.AddRange(this._actualElements);
            // Elements move from actual to pending so that OnLayoutChanged below re-adds each one
            // into the freshly ordered decorator canvases.
            this._actualElements.Clear();

            // 3. update gauge.
            this.OnLayoutChanged();

            // 4. reset size to reupdate the element decorators.
            if (!this.ActualSize.IsEmpty)
            {
                // Setting an empty size makes the next real size differ from the stored one, so
                // the following layout pass raises LayoutChanged again and decorators redraw. This
                // assignment itself also raises LayoutChanged.
                this.ActualSize = new Size();
            }

            // Only cleared after the size reset, so any redraw triggered by the steps above still
            // runs in resetting mode.
            foreach (var decorator in this.Gauge.Decorators)
            {
                decorator.IsResetting = false;
            }
        }

        /// <summary>
        /// Adds the element to the appropriate decorator layer.
        /// </summary>
        /// <param name="element">The element.</param>
        internal void AddElement(FrameworkElement element)
        {
            // Without a decorator layer the element is only queued, at most once, until a later
            // LayoutChanged or Reset can place it.
            if (this.Gauge._elementDecoratorsLayer == null)
            {
                if (!this._pendingElementsToAdd.Contains(element))
                {
                    // add to the pending collection for readd it when
                    // decorator panels will be fixed.
                    this._pendingElementsToAdd.Add(element);
                }
            }
            else
            {
                // The element's Tag must hold its owning decorator; a different Tag makes this
                // cast throw.
                C1GaugeDecorator owner = (C1GaugeDecorator)element.Tag;
                Canvas parent = owner.Canvas;

                // Element decorators layer can be removed from visual tree at runtime
                // (i.e. when another element decorator is added but not have element)
                // Fix decorator panels so layers is present again.
                if (parent.Parent == null)
                {
                    this.FixDecoratorPanels();
                }

                // Re-adding an element already in its canvas is skipped, which keeps
                // _actualElements free of duplicates from this path. RemoveFromParent detaches it
                // from any other panel first, since an element can have only one parent.
                if (!parent.Children.Contains(element))
                {
                    element.RemoveFromParent();
                    parent.Children.Add(element);

                    // add to the element collection.
                    this._actualElements.Add(element);
                }

                // Whether newly placed or already present, the element is no longer pending once a
                // layer exists.
                if (this._pendingElementsToAdd.Contains(element))
                {
                    this._pendingElementsToAdd.Remove(element);
                }
            }
        }
        
        /// <summary>
        /// Fixes the element decorators layers structure.
        /// </summary>
        internal void FixDecoratorPanels()
        {
            // Keeps the rule that child i of the decorator layer is the canvas of decorator i, so
            // the layer order matches the collection order.
            C1GaugeDecoratorCollection decorators = this.Gauge.Decorators;
            Canvas layer = this.Gauge._elementDecoratorsLayer;
            
            // check if element decorators layer removed at all (no element decorators)
            if (layer == null)
            {
                return;
            }

            // add element decorators layers if not present.
            for (int i = 0; i < decorators.Count; i++)
            {
                C1GaugeDecorator decorator = decorators[i];

                // A canvas found at the wrong index is detached and inserted at i, which shifts
                // later children; the loop then fixes those on later indices.
                if (layer.Children.Count <= i ||
                    layer.Children[i] != decorator.Canvas)
                {
                    decorator.Canvas.RemoveFromParent();
                    layer.Children.Insert(i, decorator.Canvas);
                }
            }

            // remove unnecessary element decorators layers.
            for (int i = layer.Children.Count - 1; i >= decorators.Count; i--)
            {
                // Runs from the end so removal does not shift the indices still to visit;
                // afterwards the layer has exactly one child per decorator.
                layer.Children.RemoveAt(i);
            }
        }
        
        /// <summary>
        /// Removes the element from the appropriate decorator layer.
        /// </summary>
        /// <param name="element">The element.</param>
        internal void RemoveElement(FrameworkElement element)
        {
            if (this.Gauge._elementDecoratorsLayer != null)
            {
                // Unlike AddElement this uses "as", so a Tag that is not a decorator gives null
                // and the next line throws.
                C1GaugeDecorator owner = element.Tag as C1GaugeDecorator;
                Canvas parent = owner.Canvas;

                if (parent.Children.Contains(element))
                {
                    parent.Children.Remove(element);

                    // remove from the element collection.
                    this._actualElements.Remove(element);
                }
            }

            // Also runs without a layer, so an element queued before the layer existed is dropped
            // from the queue.
            if (this._pendingElementsToAdd.Contains(element))
            {
                this._pendingElementsToAdd.Remove(element);
            }
        }

        Dictionary<string, object> _customData = new Dictionary<string, object>();

        /// <summary>
        /// Gets the custom data by given key.
        /// </summary>
        public T GetCustomData<T>(string key)
        {
            // Throws KeyNotFoundException for an unknown key and InvalidCastException when T does
            // not match the stored type; check ContainsCustomData first.
            return (T)this._customData[key];
        }

        /// <summary>
        /// Checks if custom data exists.
        /// </summary>
        public bool ContainsCustomData(string key)
        {
            return this._customData.ContainsKey(key);
        }

        /// <summary>
        /// Adds custom data with the given key.
        /// </summary>
        public void AddCustomData<T>(string key, T data)
        {
            // The indexer overwrites an existing key instead of throwing as Dictionary.Add would.
            this._customData[key] = data;
        }

        // pending elements to will be add later
        private List<FrameworkElement> _pendingElementsToAdd = new List<FrameworkElement>();

        // elements that was added to the decorator layers.
        private List<FrameworkElement> _actualElements = new List<FrameworkElement>();

        Size _actualSize = new Size();
    }

    /// <summary>
    /// Layout chandged event arguments.
    /// </summary>
    public class GaugeLayoutChangedEventArgs : EventArgs
    {
    }
}
