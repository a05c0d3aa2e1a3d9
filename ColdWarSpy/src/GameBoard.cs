/*
 * Keeps the country string given when a board is created for a canvas.
 */
namespace ColdWarSpy {
	using System.Windows.Media;
	using WpfGameLib;
	public class GameBoard {
		public string mCountry;
		public GameBoard(RectCanvas aCanvas, string aCountry) {
			FontFamily consolas = new FontFamily("Consolas");
			this.mCountry = aCountry;
			
		}
	}
}
