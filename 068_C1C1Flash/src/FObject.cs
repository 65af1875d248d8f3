using System;

using C1.C1Flash.Base;
using C1.Util.Localization;

namespace C1.C1Flash
{
	/// <summary>
	/// Represents an object in C1FlashMovie, which is basically a union of 
	/// different geometry information together with transformation matrix
	///  describing where to draw the geometry in the movie space.
	/// </summary>
	/// <remarks>
	/// <para>
    /// <see cref="FObject"/> is both a base class for user implementation fully 
	/// customized objects and a base class for the 2 child classes of this class: 
	/// <see cref="FImage"/> and <see cref="FShape"/>.</para>
	/// <para>
	/// For easy development, C1Flash provides <see cref="FImage"/>, which represents 
	/// an image from the System.Drawing, and <see cref="FShape"/>, which represents 
	/// predefined geometry shapes that may contains different line and
	/// fill styles.</para>
	/// </remarks>
	public abstract class FObject
	{
		/// <summary>
		/// The ID is stored as ushort, the width of SWF character IDs, so at most 65536 distinct
		/// values can be assigned.
		/// </summary>
		internal ushort _objID;
        internal ushort _depth;
		internal bool	_defineWritten;
		internal bool	_embedded;
		/// <summary>
		/// Paired with _defineWritten to tell which movie the definition tag was last written for.
		/// </summary>
		internal int	_movieID;

		internal FObject()
		{
		}

		/// <summary>
		/// Gets the ID of this object.
		/// </summary>
		public ushort ID
		{
			get
			{
				return _objID;
			}
		}

		internal void SetID(ushort id)
		{
			_objID = id;
		}

		internal virtual bool HasMatrix()
		{
			return false;
		}

		internal virtual FMatrix CreateMatrix()
		{
			return null;
		}

        internal virtual bool HasColorMatrix()
        {
            return false;
        }

        internal virtual FCXFormWithAlpha CreateColorMatrix() 
        {
            return null;
        }

		internal bool IsEmbedded
		{
			get
			{
				return _embedded;
			}

			set
			{
				_embedded = value;
			}
		}

		/// <summary>
		/// Gets or sets the depth of this object.
		/// </summary>
		/// <remarks>
		/// 'Depth' decides the z order of objects.
		/// Object with higher integer value of 'Depth' is displayed in front of
		/// those with lower 'Depth' value. Zero is a valid value with lowest z order.
		/// </remarks>
		public int Depth
		{
			get
			{
				// Depth is stored as ushort, so a value above 65535 passed to the setter wraps
				// silently; for example 65536 becomes 0.
				return _depth;
			}

			set
			{
				// Negative depths are rejected here because the cast to ushort would otherwise
				// turn -1 into 65535 and push the object to the front.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException(C1Localizer.GetString(
						"Depth can only be value greater than or equal to zero."));
				}

				_depth = (ushort)value;
			}
		}
	
		internal virtual bool IsDefineWritten(C1FlashMovie movie)
		{
			//
			// the movie ID is recorded so that an object used by several movies
			// rendered in the same process is defined again for each movie.
			//
			if (movie == null)
			{
				// With no movie, only the flag counts and the recorded movie ID is neither checked
				// nor changed.
				return _defineWritten;
			}
			else
			{
				// A non-short-circuit "&" is used, so the ID comparison always runs; the result is
				// the same as with "&&" because both sides are plain bool tests.
				if (_defineWritten & movie._internalID == _movieID)
				{
					return true;
				}
				else
				{
					// Recording the movie here means a second call for the same movie returns true
					// when _defineWritten is set, so the first call for a new movie must be
					// followed by writing the definition.
					_movieID = movie._internalID;
					return false;	
				}
			}
		}
	
		internal virtual void AddToObjectList(ObjList objList, C1FlashMovie movie)
		{
			//
			// see FImage and FShape for overridden
			//
		}

		internal void AddPlaceObject2(ObjList objList, C1FlashMovie movie)
		{
			//
			// add geometry matrix with cavans matrix
			//
			FMatrix tMatrix = null;
			FMatrix geoMatrix = null;
			// The owner's transform is used only when it is not the identity, which keeps the
			// placement tag without a matrix for untransformed content that needs none.
			if (!objList._owner.Transform.IsIdentity)
			{
				geoMatrix = objList._owner.Transform;
			}
			if (this.HasMatrix())
			{
				tMatrix = this.CreateMatrix();
				if (tMatrix != null && geoMatrix != null)
				{
					if (!geoMatrix.IsIdentity)
					{
						// The object's own matrix comes first and the owner's transform is
						// multiplied onto it, so the object's placement is applied inside the
						// canvas transform; swapping the order changes the result whenever either
						// contains rotation or scaling.
						tMatrix.Multiply(geoMatrix);
					}
				}
			}
			else
			{
				// Objects without their own matrix take the owner's transform as is, which may
				// still be null.
				tMatrix = geoMatrix;
			}
			//
			// color matrix
			//
			FCXFormWithAlpha cMatrix = null;
			if (this.HasColorMatrix())
			{
                cMatrix = this.CreateColorMatrix();
			}
			//
			// PlaceObject2
			//
			CTPlaceObject2 placeTag = new CTPlaceObject2(false,
													    false,
													    true,
													    false,
													    (ushort)Depth,
													    ID,
													    tMatrix,
                                                        cMatrix,
													    0,
													    null,
													    0);
			// The place tag is added before the display-list entry; a duplicate ID in the display
			// list would throw after the tag is already queued.
			objList.Add(placeTag);

			// The display list is keyed by ID, so an object can be placed only once per movie
			// until RemoveFromFrame takes it off.
			movie._displayList.Add(ID, this);
		}
	
		internal virtual void RemoveFromFrame(ObjList objList, C1FlashMovie movie)
		{
			// The remove tag names both ID and depth, and the depth must still equal the value
			// used when placing, so changing Depth between placing and removing targets the wrong
			// slot.
			CTRemoveObject removeTag = new CTRemoveObject(this.ID, (ushort)this.Depth);
			objList.Add(removeTag);
			movie._displayList.Remove(ID);
		}
	}
}
