using System.Collections.Generic;
using System.Windows;

namespace WpfGameLib
	{
	/// <summary>
	/// Sprites (looping frame animations such as craters and waves) anchored to map points.
	/// </summary>
	public class PointSasiList
		{
		private class PointSasi
			{
			public Point MapLocation;
			public SpriteAnimatedSequenceImage Sprite;
			}

		private List<PointSasi> mItems = new List<PointSasi>();

		public int Count { get { return mItems.Count; } }

		/// <summary>
		/// Puts aSprite on aCanvas under aName at aMapLocation (map coordinates), which starts its
		/// animation; the canvas keeps it through RemoveUnusedChildren. aError is null on success,
		/// else the reason it could not be added.
		/// </summary>
		public bool AddPointSasi( RectCanvas aCanvas, Point aMapLocation, SpriteAnimatedSequenceImage aSprite, string aName, out string aError )
			{
			Point at = RectCanvas.AdjustPositionFromMap( aMapLocation );
			string result;
			if( !aSprite.AddAnimationToCanvas( aCanvas, aName, at.X, at.Y, null, out result ) )
				{
				aError = result;
				return false;
				}
			aCanvas.Anchor( aSprite );
			mItems.Add( new PointSasi { MapLocation = aMapLocation, Sprite = aSprite } );
			aError = null;
			return true;
			}

		/// <summary>
		/// Moves every sprite back onto its map point after the map has scrolled.
		/// </summary>
		public void AdjustPositionFromMap( RectCanvas aCanvas )
			{
			foreach( PointSasi item in mItems )
				aCanvas.AdjustPositionFromMap( item.Sprite, item.MapLocation );
			}

		/// <summary>
		/// Removes every sprite from the canvas and empties the list.
		/// </summary>
		public void RemoveAllFromCanvas( RectCanvas aCanvas )
			{
			foreach( PointSasi item in mItems )
				aCanvas.RemoveSasi( item.Sprite );
			mItems.Clear();
			}
		}
	}
