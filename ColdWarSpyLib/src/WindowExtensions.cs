/*
 * Centres a window within the system work area, adding the work area's left and top offsets.
 */
using System.Windows;

namespace ColdWarSpyLib
	{
	public static class WindowExtensions
		{
		static bool m_firstTime = true;
		public static void CenterInScreen(this System.Windows.Window window)
			{
			double windHeight = window.ActualHeight;
			double windWidth = window.ActualWidth;
			// When set, Width and Height override the actual size, which can be zero before
			// layout.
			if( m_firstTime )
				{
				if( !double.IsNaN( window.Width ) ) windWidth = window.Width;
				if( !double.IsNaN( window.Height ) ) windHeight = window.Height;
				}
			window.Left = (SystemParameters.WorkArea.Width - windWidth) / 2 + SystemParameters.WorkArea.Left;
			window.Top = (SystemParameters.WorkArea.Height - windHeight) / 2 + SystemParameters.WorkArea.Top;
			}
		}
	}
