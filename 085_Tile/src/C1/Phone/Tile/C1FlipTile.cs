using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
    /// <summary>
    /// Represents a flipping tile.
    /// </summary>
    public class C1FlipTile : C1Tile
    {
        /// <summary>
        /// Constructor of <see cref="C1FlipTile"/>
        /// </summary>
        public C1FlipTile()
        {
            this.DefaultStyleKey = typeof(C1FlipTile);
        }

        /// <summary>
        /// Clipping is left out here, since the flip animation is meant to draw outside the tile's
        /// bounds.
        /// </summary>
        protected override void C1Tile_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // do nothing, allow flip control overlap the real control...            
        }
    }
}
