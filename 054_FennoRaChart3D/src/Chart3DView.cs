/*
 * A templated control that takes the Canvas named "canvas" from its template and raises
 * CanvasChanged whenever that part is replaced, so listeners can re-attach to the new canvas. It
 * also keeps a dirty flag that is set at construction and on every size change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace FennoRa.Chart3D
{
	//------------------------------------------------------------------------------
	//	C1Chart3D view
	//------------------------------------------------------------------------------
	public class Chart3DView : Control
	{
		Canvas _canvas;
		EventHandler _canvasChanged;
		/// <summary>
		/// Set true on creation and on each resize; nothing in this class clears it.
		/// </summary>
		internal bool dirty;

		public Chart3DView()
		{
			dirty = true;
			DefaultStyleKey = typeof( Chart3DView );
			SizeChanged += (object s, SizeChangedEventArgs e) => { dirty = true; };
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The cast yields null when the template has no Canvas named "canvas", which still
			// raises CanvasChanged if a canvas was set before.
			Canvas = GetTemplateChild( "canvas" ) as Canvas;
		}

		//--------------------------------------------------------------------
		//	UI properties and elements:
		//--------------------------------------------------------------------
		internal Canvas Canvas
		{
			get { return _canvas; }
			set
			{
				if ( _canvas != value )
				{
					_canvas = value;
					if ( _canvasChanged != null )
					{
						_canvasChanged( this, EventArgs.Empty );
					}
				}
			}
		}

		internal event EventHandler CanvasChanged
		{
			add
			{
				EventHandler oldEventHandler;
				EventHandler newEventHandler;
				// Subscribes without a lock: the swap is retried until no other thread has changed
				// the delegate between the read and the exchange.
				do
				{
					oldEventHandler = _canvasChanged;
					newEventHandler = ( EventHandler )Delegate.Combine( oldEventHandler, value );
				} while ( System.Threading.Interlocked.CompareExchange<EventHandler>( ref _canvasChanged, newEventHandler, oldEventHandler ) != oldEventHandler );
			}
			remove
			{
				EventHandler oldEventHandler;
				EventHandler newEventHandler;
				do
				{
					oldEventHandler = _canvasChanged;
					newEventHandler = ( EventHandler )Delegate.Remove( oldEventHandler, value );
				} while ( System.Threading.Interlocked.CompareExchange<EventHandler>( ref _canvasChanged, newEventHandler, oldEventHandler ) != oldEventHandler );
			}
		}
	}
}
