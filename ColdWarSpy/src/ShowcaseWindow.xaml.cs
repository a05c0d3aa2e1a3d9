/*
 * Pages through the figures in Utility.Figures using six fixed showcase controls. mCurIndex is the
 * index of the figure in the first control, and each arrow click moves it by two. After every
 * change, CreateMissionWindows refills the six controls and SetArrowVisibility updates the arrows
 * to match.
 */
using System.Windows;
using ColdWarSpyLib;

namespace ColdWarSpy
{
    public partial class ShowcaseWindow : Window
    {
        private int vWidth;
        private int vHeight;

        /// <summary>
        /// Index into Utility.Figures of the figure shown in the first control; it starts at 0 and
        /// is clamped at 0 when paging up.
        /// </summary>
        private int mCurIndex;

        public ShowcaseWindow()
        {
            InitializeComponent();
            mCurIndex = 0;
            CreateMissionWindows();
            SetArrowVisibility();
            this.commenceLbl.Content = "Spy Showcase";
        }

        private void SetArrowVisibility()
        {
            if (mCurIndex < 1)
                upBtn.Visibility = Visibility.Hidden;
            else
                upBtn.Visibility = Visibility.Visible;

            // This uses the same limit as downBtn_Click, so the down arrow is hidden exactly when
            // a click would do nothing; with 7 figures it shows at indexes 0, 2 and 4 and hides at
            // 6.
            if (Utility.Figures == null || mCurIndex >= Utility.Figures.GetCount() - 2)
                downBtn.Visibility = Visibility.Hidden;
            else
                downBtn.Visibility = Visibility.Visible;
        }

        // clears 6 fields, then fills in up to 6 depending on the
        // current index
        private void CreateMissionWindows()
        {
            int add = 0;
            // All six controls are hidden first, so on a last page with fewer figures the slots
            // left over from the previous page do not stay visible.
            for (int i = 0; i < 6; i++)
            {
                ShowcaseItemControl mdic = SelectMdicOnScreen(i);
                mdic.Visibility = Visibility.Hidden;
            }
            // The figure index i runs from mCurIndex while add counts the slots from 0, so with
            // index 4 and 7 figures, figures 4 to 6 fill slots 0 to 2.
            for (int i = mCurIndex; i < mCurIndex + 6
                        && i < Utility.Figures.GetCount(); i++)
            {
                ShowcaseItemControl mdic = SelectMdicOnScreen(add);
                if (mdic == null)
                    break;
                mdic.Visibility = Visibility.Visible;
                mdic.Init(Utility.Figures[i]);
                add++;
            }
        }

        private ShowcaseItemControl SelectMdicOnScreen(int idx)
        {
            switch (idx)
            {
                case 0:
                    return this.mdicUc0;
                case 1:
                    return this.mdicUc1;
                case 2:
                    return this.mdicUc2;
                case 3:
                    return this.mdicUc3;
                case 4:
                    return this.mdicUc4;
                case 5:
                    return this.mdicUc5;
            }
            // Any index outside 0 to 5 gives null, which ends the fill loop.
            return null;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetViewScreen();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GetViewScreen();
        }

        private void downBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.Figures == null || mCurIndex + 2 >= Utility.Figures.GetCount())
                return;
            mCurIndex += 2;
            CreateMissionWindows();
            SetArrowVisibility();
        }

        private void upBtn_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.Figures == null || mCurIndex < 1)
                return;
            mCurIndex -= 2;
            // Stepping back by two from 1 would give -1, so the index is clamped to 0.
            if (mCurIndex < 0)
                mCurIndex = 0;
            CreateMissionWindows();
            SetArrowVisibility();
        }

        private void GetViewScreen()
        {
            // ActualWidth and ActualHeight are 0 until layout has run, so the sizes are read again
            // on load and on every resize.
            vWidth = (int)MainGrid.ColumnDefinitions[1].ActualWidth;
            vHeight = (int)MainGrid.RowDefinitions[2].ActualHeight;
        }

    }
}
