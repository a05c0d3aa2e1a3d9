/*
 * Shows a modal WinForms dialog that lists lines of text. The public ShowError, Show and
 * ShowFormatted overloads turn their input into ResultLines, dark red for errors and black
 * otherwise, and pass them to Display. Display splits any line that holds breaks into several rows
 * and draws each row in an owner-drawn ListBox above a docked OK button. It sizes the form from
 * the measured text and blocks until the box is closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CommonLib
	{
	/// <summary>
	/// Modal message boxes that list lines of text, each drawn in its own brush.
	/// </summary>
	public static class ResultBox
		{
		/// <summary>
		/// As a placement, SCREEN and CenterScreen centre the box on the screen. As the flag of a
		/// line, SCREEN and CenterScreen centre that line; NONE and PLAYED draw it from the left.
		/// </summary>
		public enum CenterState { NONE, SCREEN, CenterScreen, PLAYED };

		public static void ShowError( string aMessage )
			{
			ShowError( aMessage, null, CenterState.NONE );
			}

		public static void ShowError( List<string> aLines )
			{
			Display( "Error", false, CenterState.NONE, -1, -1, null, null, ToLines( aLines, Brushes.DarkRed ) );
			}

		public static void ShowError( string aMessage, object aOwner, CenterState aPlacement )
			{
			Display( "Error", false, aPlacement, -1, -1, null, aOwner, ToLines( new List<string> { aMessage }, Brushes.DarkRed ) );
			}

		public static void Show( string aTitle, List<string> aLines )
			{
			Show( aTitle, aLines, null, false );
			}

		public static void Show( string aTitle, List<string> aLines, object aOwner, bool aTopMost )
			{
			Display( aTitle, aTopMost, CenterState.NONE, -1, -1, null, aOwner, ToLines( aLines, Brushes.Black ) );
			}

		public static void Show( string aTitle, string aMessage, object aOwner, bool aTopMost, CenterState aPlacement )
			{
			Display( aTitle, aTopMost, aPlacement, -1, -1, null, aOwner, ToLines( new List<string> { aMessage }, Brushes.Black ) );
			}

		public static void Show( string aTitle, bool aTopMost, CenterState aPlacement, int aWidth, int aHeight, Font aFont, object aOwner, List<string> aLines )
			{
			Display( aTitle, aTopMost, aPlacement, aWidth, aHeight, aFont, aOwner, ToLines( aLines, Brushes.Black ) );
			}

		/// <summary>
		/// A width or height below 1 sizes the box to its content; neither exceeds the screen.
		/// </summary>
		public static void ShowFormatted( string aTitle, bool aTopMost, int aWidth, int aHeight, Font aFont, object aOwner, List<ResultLine> aLines )
			{
			// ShowFormatted is the one entry that fixes the placement to the screen centre; a null
			// list shows an empty box.
			Display( aTitle, aTopMost, CenterState.CenterScreen, aWidth, aHeight, aFont, aOwner, aLines ?? new List<ResultLine>() );
			}

		private static List<ResultLine> ToLines( List<string> aLines, Brush aBrush )
			{
			// Every string gets the same brush and the NONE flag, so each row is drawn from the
			// left.
			return ( aLines ?? new List<string>() ).Select( x => new ResultLine( x, aBrush ) ).ToList();
			}

		private static bool IsCentred( CenterState aState )
			{
			return aState == CenterState.SCREEN || aState == CenterState.CenterScreen;
			}

		private static void Display( string aTitle, bool aTopMost, CenterState aPlacement, int aWidth, int aHeight, Font aFont, object aOwner, List<ResultLine> aLines )
			{
			Font font = aFont ?? SystemFonts.MessageBoxFont;
			// A text with line breaks (an exception with its stack) is shown as several rows.
			List<ResultLine> lines = aLines.SelectMany( x => x.Text.Split( '\n' ).Select( t => new ResultLine( t.TrimEnd( '\r' ), x.LineBrush, x.State ) ) ).ToList();
			// The form and its controls are disposed once ShowDialog returns.
			using( Form form = new Form() )
			using( ListBox list = new ListBox() )
			using( Button ok = new Button() )
				{
				form.Text = aTitle ?? "";
				form.TopMost = aTopMost;
				// NONE and PLAYED fall back to CenterParent.
				form.StartPosition = IsCentred( aPlacement ) ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;

				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.Dock = DockStyle.Bottom;
				ok.Height = 32;
				form.AcceptButton = ok;
				// Because the same button is both Accept and Cancel, Enter and Esc both close the
				// box with DialogResult.OK.
				form.CancelButton = ok;

				list.Dock = DockStyle.Fill;
				list.BorderStyle = BorderStyle.None;
				list.Font = font;
				list.DrawMode = DrawMode.OwnerDrawFixed;
				// Each row is the font height plus 4 pixels of padding, so a 16-pixel font gives
				// rows of 20.
				list.ItemHeight = Math.Max( font.Height + 4, 1 );
				// With IntegralHeight off, the list fills the docked area exactly instead of
				// shrinking to whole rows.
				list.IntegralHeight = false;
				list.Items.AddRange( lines.Cast<object>().ToArray() );
				list.DrawItem += ( sender, e ) =>
					{
					e.DrawBackground();
					if( e.Index < 0 )
						return;
					ResultLine line = (ResultLine)list.Items[e.Index];
					using( StringFormat sf = new StringFormat() )
						{
						// Alignment comes from each line's own flag, whatever the box's placement.
						sf.Alignment = IsCentred( line.State ) ? StringAlignment.Center : StringAlignment.Near;
						e.Graphics.DrawString( line.Text, font, line.LineBrush, e.Bounds, sf );
						}
					};

				form.Controls.Add( list );
				form.Controls.Add( ok );

				Size content = MeasureLines( lines, font, list.ItemHeight );
				Rectangle screen = Screen.PrimaryScreen.WorkingArea;
				// For example, text 500 wide gives 540, while text 200 wide gives 240, which is
				// raised to the 300 minimum. Either value is then capped at the working-area
				// width.
				int width = Math.Min( aWidth > 0 ? aWidth : Math.Max( content.Width + 40, 300 ), screen.Width );
				// With 10 rows of 20 pixels, the height is 200 + 32 + 60 = 292.
				int height = Math.Min( aHeight > 0 ? aHeight : content.Height + ok.Height + 60, screen.Height );
				form.Size = new Size( width, height );

				// An owner that is not an IWin32Window, null included, shows the box with no
				// owner.
				IWin32Window owner = aOwner as IWin32Window;
				if( owner != null )
					form.ShowDialog( owner );
				else
					form.ShowDialog();
				}
			}

		private static Size MeasureLines( List<ResultLine> aLines, Font aFont, int aLineHeight )
			{
			int width = 0;
			foreach( ResultLine line in aLines )
				width = Math.Max( width, TextRenderer.MeasureText( line.Text, aFont ).Width );
			// The width is that of the widest row; the height is the row count times the row
			// height.
			return new Size( width, aLines.Count * aLineHeight );
			}
		}
	}
