/*
 * Shows one spy's card as a modal window: CreateDialog builds the window, hands the spy to the
 * embedded card through Init, centers it, and blocks until it closes.
 */
namespace ColdWarSpy {
	using System.Windows;
    using ColdWarSpyLib;

    public partial class CardWindow : Window {
        public CardWindow() {
            InitializeComponent();
        }

        public void Init(SpyItem aSpy) {
            this.card.Set(aSpy);
        }

        public static void CreateDialog (SpyItem spy) {
            CardWindow pCardWin = new CardWindow();
            pCardWin.Init(spy);
            pCardWin.CenterInScreen();
            pCardWin.ShowDialog();
        }
	}
}
