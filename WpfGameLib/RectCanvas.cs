using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using NLog;

namespace WpfGameLib
	{
	/// <summary>
	/// The canvas the game draws on. Sprites are added under unique (tagged) names; points in map
	/// coordinates are shifted by the map background's offset (BackgroundHolder). Element names are
	/// made valid WPF names: every character other than a letter, digit or '_' becomes '_'.
	/// </summary>
	public class RectCanvas : Canvas
		{
		private static Logger logger = LogManager.GetCurrentClassLogger();
		// Shapes of the animations a PointSasiList anchors to map points (craters, waves).
		private List<UIElement> mAnchored = new List<UIElement>();

		#region Creating shapes

		/// <summary>
		/// Lays out aVisual (e.g. a Grid that is not shown anywhere) at its own size and fills a
		/// rectangle of that size with a picture of it.
		/// </summary>
		public static Rectangle CreateImageRectangle( FrameworkElement aVisual, string aTag, string aName )
			{
			aVisual.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
			aVisual.Arrange( new Rect( aVisual.DesiredSize ) );
			aVisual.UpdateLayout();
			RenderTargetBitmap bmp = new RenderTargetBitmap( (int)Math.Ceiling( aVisual.DesiredSize.Width ), (int)Math.Ceiling( aVisual.DesiredSize.Height ), 96, 96, PixelFormats.Pbgra32 );
			bmp.Render( aVisual );
			bmp.Freeze();
			return MakeImageRectangle( bmp, aTag, aName );
			}

		/// <summary>
		/// The image at aBaseUri/aRelativePath, named aPrefix_aId, tagged with aRelativePath.
		/// </summary>
		public static Rectangle CreateImageRectangle( string aBaseUri, string aRelativePath, string aPrefix, int aId )
			{
			return CreateImageRectangle( new BitmapImage( new Uri( aBaseUri + "/" + aRelativePath ) ), aRelativePath, aPrefix, aId );
			}

		public static Rectangle CreateImageRectangle( BitmapImage aImage, string aTag, string aName )
			{
			return MakeImageRectangle( aImage, aTag, aName );
			}

		/// <summary>
		/// Named aPrefix_aId.
		/// </summary>
		public static Rectangle CreateImageRectangle( BitmapImage aImage, string aTag, string aPrefix, int aId )
			{
			return MakeImageRectangle( aImage, aTag, aPrefix + "_" + aId );
			}

		public static Rectangle CreateImageRectangle( string aUri, string aTag, string aName )
			{
			return MakeImageRectangle( new BitmapImage( new Uri( aUri ) ), aTag, aName );
			}

		/// <summary>
		/// A line from aFrom to aTo, drawn from its own origin: it is in place once the origin is
		/// put at aFrom (AdjustPositionFromMap with aFrom).
		/// </summary>
		public static Line CreateLine( string aName, Point aFrom, Point aTo, Brush aStroke, double aThickness )
			{
			Line line = new Line();
			line.Name = ToElementName( aName );
			line.X1 = 0;
			line.Y1 = 0;
			line.X2 = aTo.X - aFrom.X;
			line.Y2 = aTo.Y - aFrom.Y;
			line.Stroke = aStroke;
			line.StrokeThickness = aThickness;
			return line;
			}

		public static void FillImage( Image aImage, string aBaseUri, string aRelativePath )
			{
			FillImage( aImage, aBaseUri + "/" + aRelativePath );
			}

		public static void FillImage( Image aImage, string aUri )
			{
			aImage.Source = new BitmapImage( new Uri( aUri ) );
			}

		public static void FillImage( Image aImage, BitmapImage aBitmap )
			{
			aImage.Source = aBitmap;
			}

		private static Rectangle MakeImageRectangle( ImageSource aImage, string aTag, string aName )
			{
			Rectangle rect = new Rectangle();
			rect.Name = ToElementName( aName );
			rect.Tag = aTag;
			rect.Width = aImage.Width;
			rect.Height = aImage.Height;
			rect.Fill = new ImageBrush( aImage );
			return rect;
			}

		#endregion

		#region Positions

		/// <summary>
		/// Canvas.Left/Top of aElement; an unset value counts as 0.
		/// </summary>
		public static void GetPosition( UIElement aElement, out double aX, out double aY )
			{
			aX = GetLeft( aElement );
			aY = GetTop( aElement );
			if( double.IsNaN( aX ) ) aX = 0;
			if( double.IsNaN( aY ) ) aY = 0;
			}

		/// <summary>
		/// Like the static form, but null when aShape is not on this canvas.
		/// </summary>
		public void GetPosition( Shape aShape, out double? aX, out double? aY )
			{
			aX = null;
			aY = null;
			if( aShape == null || !Children.Contains( aShape ) )
				return;
			double x, y;
			GetPosition( aShape, out x, out y );
			aX = x;
			aY = y;
			}

		public static void SetPosition( UIElement aElement, double aX, double aY )
			{
			SetLeft( aElement, aX );
			SetTop( aElement, aY );
			}

		/// <summary>
		/// Puts the sprite at canvas coordinates (aX, aY); a null aZIndex leaves its z-order alone.
		/// </summary>
		public void SetPosition( SpriteAnimatedSequenceImage aSprite, double aX, double aY, int? aZIndex )
			{
			if( aSprite == null )
				return;
			Shape shape = aSprite.GetShape( true );
			SetPosition( shape, aX, aY );
			if( aZIndex.HasValue )
				Panel.SetZIndex( shape, aZIndex.Value );
			}

		/// <summary>
		/// Map coordinates to canvas coordinates: the point moved by the background's offset.
		/// </summary>
		public static Point AdjustPositionFromMap( Point aMapLocation )
			{
			Point offset = BackgroundHolder.GetPosition();
			return new Point( aMapLocation.X + offset.X, aMapLocation.Y + offset.Y );
			}

		/// <summary>
		/// Puts the sprite at aMapLocation (map coordinates).
		/// </summary>
		public void AdjustPositionFromMap( SpriteAnimatedSequenceImage aSprite, Point aMapLocation )
			{
			Point at = AdjustPositionFromMap( aMapLocation );
			SetPosition( aSprite, at.X, at.Y, null );
			}

		public void SetZIndex( SpriteAnimatedSequenceImage aSprite, int aZIndex )
			{
			if( aSprite != null )
				Panel.SetZIndex( aSprite.GetShape( true ), aZIndex );
			}

		public void GetShapePosition( SpriteAnimatedSequenceImage aSprite, out double aX, out double aY )
			{
			GetPosition( aSprite.GetShape( true ), out aX, out aY );
			}

		#endregion

		#region Finding and removing children

		/// <summary>
		/// The shape named aName; with aExact false also one tagged from it (aName_2, aName_3...).
		/// Null if there is none.
		/// </summary>
		public Shape FindShape( string aName, bool aExact )
			{
			return Children.OfType<Shape>().FirstOrDefault( x => NameMatches( x.Name, aName, aExact ) );
			}

		/// <summary>
		/// As FindShape, for lines.
		/// </summary>
		public Line FindLine( string aName, bool aExact )
			{
			return Children.OfType<Line>().FirstOrDefault( x => NameMatches( x.Name, aName, aExact ) );
			}

		/// <summary>
		/// Takes the sprite's shape off this canvas and stops its frame animation, also when the
		/// shape was already taken off. A null sprite is ignored.
		/// </summary>
		public void RemoveSasi( SpriteAnimatedSequenceImage aSprite )
			{
			if( aSprite == null )
				return;
			Shape shape = aSprite.GetShape( false );
			if( shape == null )
				return;
			RemoveChild( shape );
			}

		public void RemoveShape( Shape aShape )
			{
			RemoveChild( aShape );
			}

		/// <summary>
		/// Removes every shape named aName or tagged from it.
		/// </summary>
		public void RemoveShapeByName( string aName )
			{
			foreach( Shape shape in Children.OfType<Shape>().Where( x => NameMatches( x.Name, aName, false ) ).ToList() )
				RemoveChild( shape );
			}

		/// <summary>
		/// Removes every line named aName or tagged from it.
		/// </summary>
		public void RemoveLineByName( string aName )
			{
			foreach( Line line in Children.OfType<Line>().Where( x => NameMatches( x.Name, aName, false ) ).ToList() )
				RemoveChild( line );
			}

		/// <summary>
		/// Removes every child whose name is not in aKeepNames, except the anchored animations,
		/// which their PointSasiList removes.
		/// </summary>
		public void RemoveUnusedChildren( List<string> aKeepNames )
			{
			for( int i = Children.Count - 1; i >= 0; i-- )
				{
				FrameworkElement child = Children[i] as FrameworkElement;
				if( ( child == null || !aKeepNames.Contains( child.Name ) ) && !mAnchored.Contains( Children[i] ) )
					RemoveChild( Children[i] );
				}
			}

		internal void Anchor( SpriteAnimatedSequenceImage aSprite )
			{
			mAnchored.Add( aSprite.GetShape( true ) );
			}

		private void RemoveChild( UIElement aChild )
			{
			Children.Remove( aChild );
			mAnchored.Remove( aChild );
			if( aChild is Shape )
				aChild.BeginAnimation( Shape.FillProperty, null );
			}

		#endregion

		#region Names

		/// <summary>
		/// aName made a valid element name. A name that already ends in _number (spy_5, bull_3)
		/// stays as it is while no child has it; any other name is numbered (flag_1). A name that is
		/// taken gets the first free suffix _2, _3...
		/// </summary>
		internal string MakeUniqueName( string aName )
			{
			string baseName = ToElementName( aName );
			string name = Regex.IsMatch( baseName, @"_\d+$" ) ? baseName : baseName + "_1";
			for( int i = 2; Children.OfType<FrameworkElement>().Any( x => x.Name == name ); i++ )
				name = baseName + "_" + i;
			return name;
			}

		/// <summary>
		/// Letters, digits and '_' are kept, every other character becomes '_'; a name that does not
		/// start with a letter or '_' gets a leading '_'.
		/// </summary>
		internal static string ToElementName( string aName )
			{
			if( string.IsNullOrEmpty( aName ) )
				return "";
			StringBuilder name = new StringBuilder();
			if( !char.IsLetter( aName[0] ) && aName[0] != '_' )
				name.Append( '_' );
			foreach( char c in aName )
				name.Append( ( char.IsLetterOrDigit( c ) || c == '_' ) ? c : '_' );
			return name.ToString();
			}

		private static bool NameMatches( string aChildName, string aName, bool aExact )
			{
			string name = ToElementName( aName );
			if( name.Length == 0 )
				return false;
			if( aChildName == name )
				return true;
			if( aExact || !aChildName.StartsWith( name + "_" ) )
				return false;
			string suffix = aChildName.Substring( name.Length + 1 );
			return suffix.Length > 0 && suffix.All( char.IsDigit );
			}

		#endregion

		/// <summary>
		/// Logs every child: type, name, position, z-order and size.
		/// </summary>
		public void Logit( LogLevel aLevel, string aIndent, string aHeader )
			{
			if( !logger.IsEnabled( aLevel ) )
				return;
			StringBuilder rslt = new StringBuilder();
			rslt.AppendLine( aIndent + aHeader + " RectCanvas '" + Name + "', " + Children.Count + " children:" );
			foreach( UIElement child in Children )
				{
				double x, y;
				GetPosition( child, out x, out y );
				FrameworkElement fe = child as FrameworkElement;
				rslt.AppendLine( aIndent + "    " + child.GetType().Name + " '" + fe?.Name + "' at (" + x + ", " + y + "), Z=" + GetZIndex( child ) +
					", W=" + fe?.Width + ", H=" + fe?.Height );
				}
			logger.Log( aLevel, rslt.ToString() );
			}
		}
	}
