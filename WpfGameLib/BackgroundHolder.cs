using System.Windows;
using System.Windows.Shapes;

namespace WpfGameLib
	{
	/// <summary>
	/// Keeps the map background; its Canvas.Left/Top is the current scroll offset of the map.
	/// </summary>
	public static class BackgroundHolder
		{
		private static Rectangle mBackground;

		public static void Init( Rectangle aBackground )
			{
			mBackground = aBackground;
			}

		/// <summary>
		/// (0,0) until Init has been called.
		/// </summary>
		public static Point GetPosition()
			{
			if( mBackground == null )
				return new Point( 0, 0 );
			double x, y;
			RectCanvas.GetPosition( mBackground, out x, out y );
			return new Point( x, y );
			}
		}
	}
