using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace WpfGameLib
	{
	/// <summary>
	/// A sprite: either a wrapped shape, or a frame animation cut from a sprite sheet of
	/// numberPerSide x numberPerSide cells. Names, paths, frame counts and timing are kept in
	/// plain fields; the WPF objects (shape, fill, queued animations) sit in a WpfParts holder,
	/// so the class can be loaded and a sheet sprite built where WPF is not available. The
	/// frames of a sheet are cut when the sprite's shape is first needed, e.g. when it is put on
	/// a canvas.
	/// </summary>
	public class SpriteAnimatedSequenceImage
		{
		private string mName;
		private string mTaggedName;
		private string mSheetPath;
		private string mFirstFramePath;
		private int mNumberPerSide;
		private int mFrames;
		private TimeSpan mDuration;
		private int mPauseMSBetween;
		private int mRepeatForever;
		private bool mBackAndForth;
		// WpfParts, made on first use for a sheet sprite.
		private object mWpf;

		/// <summary>
		/// The name the sprite was made with (the shape's name, or the sheet sprite's name).
		/// </summary>
		public string Name { get { return mName; } }

		/// <summary>
		/// The unique name the shape has on the canvas it was last added to; null before that.
		/// </summary>
		public string TaggedName { get { return mTaggedName; } }

		/// <summary>
		/// A sheet animation: the first `frames` cells (row by row) play over `duration`, then
		/// pauseMSBetween milliseconds pass before the next round; backAndForth plays them back
		/// down again. repeatForever below 0 repeats forever, otherwise it is the number of rounds.
		/// Relative paths ("Images/craterSheet.png") name resources of the application; the first
		/// frame is the fill shown when no frame is playing.
		/// </summary>
		public SpriteAnimatedSequenceImage( string aSheetUri, string aFirstFrameUri, string aName, int numberPerSide, int frames, TimeSpan duration, int pauseMSBetween, int repeatForever, bool backAndForth )
			{
			mSheetPath = aSheetUri;
			mFirstFramePath = aFirstFrameUri;
			mName = aName;
			mNumberPerSide = numberPerSide;
			mFrames = frames;
			mDuration = duration;
			mPauseMSBetween = pauseMSBetween;
			mRepeatForever = repeatForever;
			mBackAndForth = backAndForth;
			}

		/// <summary>
		/// Wraps an existing shape (a Rectangle or a Line). Declared after the sheet constructor:
		/// Mono looks a constructor up by comparing the signatures in declaration order, and
		/// reading this one needs WPF.
		/// </summary>
		public SpriteAnimatedSequenceImage( Shape aShape )
			{
			mName = aShape.Name;
			mWpf = new WpfParts( aShape );
			}

		/// <summary>
		/// Puts the shape on aCanvas at (aX, aY) under a unique name made from aName (see
		/// TaggedName) and starts its frame animation. A shape already on aCanvas is only moved;
		/// one on another panel is taken off it first. On success aResult is the tagged name,
		/// otherwise the error.
		/// </summary>
		public bool AddAnimationToCanvas( RectCanvas aCanvas, string aName, double aX, double aY, int? aZIndex, out string aResult )
			{
			try
				{
				WpfParts parts = Parts;
				if( !aCanvas.Children.Contains( parts.Shape ) )
					{
					Panel oldPanel = parts.Shape.Parent as Panel;
					if( oldPanel != null )
						oldPanel.Children.Remove( parts.Shape );
					mTaggedName = aCanvas.MakeUniqueName( aName );
					parts.Shape.Name = mTaggedName;
					if( parts.Fill != null )
						parts.Shape.Fill = parts.Fill;
					aCanvas.Children.Add( parts.Shape );
					if( parts.Frames != null )
						parts.Shape.BeginAnimation( Shape.FillProperty, parts.Frames );
					}
				if( mTaggedName == null )
					mTaggedName = parts.Shape.Name;
				aCanvas.SetPosition( this, aX, aY, aZIndex );
				aResult = mTaggedName;
				return true;
				}
			catch( Exception ex )
				{
				aResult = "AddAnimationToCanvas '" + aName + "': " + ex.Message;
				return false;
				}
			}

		/// <summary>
		/// Queues an animation of aProperty (e.g. Canvas.LeftProperty); SpriteAnimatedSequenceList
		/// starts it.
		/// </summary>
		public void AddDoubleAnimation( double aFrom, double aTo, TimeSpan aDuration, bool aAutoReverse, double aRepeatCount, DependencyProperty aProperty, FillBehavior aFillBehavior )
			{
			DoubleAnimation anim = new DoubleAnimation( aFrom, aTo, new Duration( aDuration ), aFillBehavior );
			anim.AutoReverse = aAutoReverse;
			anim.RepeatBehavior = new RepeatBehavior( aRepeatCount );
			Parts.Queued.Add( new KeyValuePair<DependencyProperty, AnimationTimeline>( aProperty, anim ) );
			}

		public double GetWidth()
			{
			return Parts.Shape.Width;
			}

		public double GetHeight()
			{
			return Parts.Shape.Height;
			}

		/// <summary>
		/// Sets the image the shape is to be filled with; UpdateCanvasFill (or adding the shape to
		/// a canvas) shows it.
		/// </summary>
		public void SetFill( ImageSource aImage )
			{
			Parts.Fill = new ImageBrush( aImage );
			}

		/// <summary>
		/// Shows the fill set by SetFill, if the shape is on aCanvas.
		/// </summary>
		public void UpdateCanvasFill( RectCanvas aCanvas )
			{
			WpfParts parts = Parts;
			if( parts.Fill != null && aCanvas.Children.Contains( parts.Shape ) )
				parts.Shape.Fill = parts.Fill;
			}

		/// <summary>
		/// Fills the shape with aImage at once.
		/// </summary>
		public void SetShapeImageSource( ImageSource aImage )
			{
			WpfParts parts = Parts;
			parts.Fill = new ImageBrush( aImage );
			parts.Shape.Fill = parts.Fill;
			}

		/// <summary>
		/// The shape if it is a Rectangle, else null.
		/// </summary>
		public Rectangle ToRectangle()
			{
			return Parts.Shape as Rectangle;
			}

		/// <summary>
		/// The shape; with aCreate false, null for a sheet sprite whose frames are not cut yet.
		/// </summary>
		internal Shape GetShape( bool aCreate )
			{
			if( mWpf == null && !aCreate )
				return null;
			return Parts.Shape;
			}

		/// <summary>
		/// Starts the queued animations if the shape is on aCanvas, calling aOnCompleted as each
		/// one ends, and empties the queue. Returns the number started.
		/// </summary>
		internal int BeginDoubleAnimations( RectCanvas aCanvas, EventHandler aOnCompleted )
			{
			WpfParts parts = Parts;
			List<KeyValuePair<DependencyProperty, AnimationTimeline>> queued = new List<KeyValuePair<DependencyProperty, AnimationTimeline>>( parts.Queued );
			parts.Queued.Clear();
			if( !aCanvas.Children.Contains( parts.Shape ) )
				return 0;
			foreach( KeyValuePair<DependencyProperty, AnimationTimeline> pair in queued )
				{
				pair.Value.Completed += aOnCompleted;
				parts.Shape.BeginAnimation( pair.Key, pair.Value );
				}
			return queued.Count;
			}

		private WpfParts Parts
			{
			get
				{
				if( mWpf == null )
					mWpf = WpfParts.CutSheet( this );
				return (WpfParts)mWpf;
				}
			}

		/// <summary>
		/// The WPF side of a sprite.
		/// </summary>
		private class WpfParts
			{
			public Shape Shape;
			public Brush Fill;
			public ObjectAnimationUsingKeyFrames Frames;
			public List<KeyValuePair<DependencyProperty, AnimationTimeline>> Queued = new List<KeyValuePair<DependencyProperty, AnimationTimeline>>();

			public WpfParts( Shape aShape )
				{
				Shape = aShape;
				}

			/// <summary>
			/// A rectangle of one cell, filled with the first frame, and the key-frame animation of
			/// its fill.
			/// </summary>
			public static WpfParts CutSheet( SpriteAnimatedSequenceImage aSprite )
				{
				int perSide = aSprite.mNumberPerSide;
				BitmapImage sheet = new BitmapImage( ToResourceUri( aSprite.mSheetPath ) );
				int cellWidth = sheet.PixelWidth / perSide;
				int cellHeight = sheet.PixelHeight / perSide;
				List<Brush> cells = new List<Brush>();
				for( int i = 0; i < aSprite.mFrames; i++ )
					{
					ImageBrush brush = new ImageBrush( new CroppedBitmap( sheet, new Int32Rect( ( i % perSide ) * cellWidth, ( i / perSide ) * cellHeight, cellWidth, cellHeight ) ) );
					brush.Freeze();
					cells.Add( brush );
					}
				List<Brush> sequence = new List<Brush>( cells );
				if( aSprite.mBackAndForth )
					for( int i = cells.Count - 2; i > 0; i-- )
						sequence.Add( cells[i] );

				ObjectAnimationUsingKeyFrames frames = new ObjectAnimationUsingKeyFrames();
				long step = aSprite.mDuration.Ticks / sequence.Count;
				for( int i = 0; i < sequence.Count; i++ )
					frames.KeyFrames.Add( new DiscreteObjectKeyFrame( sequence[i], KeyTime.FromTimeSpan( TimeSpan.FromTicks( step * i ) ) ) );
				frames.Duration = aSprite.mDuration + TimeSpan.FromMilliseconds( aSprite.mPauseMSBetween );
				frames.RepeatBehavior = ( aSprite.mRepeatForever < 0 ) ? RepeatBehavior.Forever : new RepeatBehavior( Math.Max( 1, aSprite.mRepeatForever ) );

				Rectangle rect = new Rectangle();
				rect.Name = RectCanvas.ToElementName( aSprite.mName );
				rect.Width = sheet.Width / perSide;
				rect.Height = sheet.Height / perSide;
				rect.Fill = new ImageBrush( new BitmapImage( ToResourceUri( aSprite.mFirstFramePath ) ) );

				WpfParts parts = new WpfParts( rect );
				parts.Frames = frames;
				return parts;
				}

			private static Uri ToResourceUri( string aPath )
				{
				if( aPath.Contains( "://" ) )
					return new Uri( aPath );
				return new Uri( "pack://application:,,,/" + aPath.TrimStart( '/' ) );
				}
			}
		}
	}
