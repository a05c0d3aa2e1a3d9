using System.Drawing;

namespace CommonLib
	{
	/// <summary>
	/// One line of a ResultBox: its text, the brush it is drawn with and its flag.
	/// </summary>
	public class ResultLine
		{
		public string Text { get; private set; }
		public Brush LineBrush { get; private set; }
		public ResultBox.CenterState State { get; private set; }

		public ResultLine( string aText ) : this( aText, Brushes.Black, ResultBox.CenterState.NONE )
			{
			}

		public ResultLine( string aText, Brush aBrush ) : this( aText, aBrush, ResultBox.CenterState.NONE )
			{
			}

		public ResultLine( string aText, ResultBox.CenterState aState ) : this( aText, Brushes.Black, aState )
			{
			}

		public ResultLine( string aText, Brush aBrush, ResultBox.CenterState aState )
			{
			Text = aText ?? "";
			LineBrush = aBrush ?? Brushes.Black;
			State = aState;
			}
		}
	}
