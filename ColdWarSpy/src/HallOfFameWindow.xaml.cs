/*
 * Shows the spies of two sides in two grids of spy buttons, sorted by the order picked in a combo
 * box and paged a screen at a time. Spies identified below PARTIAL are hidden unless the primary
 * side is UNKNOWN. Callers construct the window, then call Init before showing it. Each sort
 * change, page move or Init re-reads the spies from Work.Locations, filters and sorts them, and
 * rebuilds both grids with FillGrids, then SetUpDownButtons shows or hides the paging buttons.
 * Clicking a spy asks the caller's callback whether to leave. If it agrees, the map scrolls to
 * that spy and the window closes with ChosenSpy set.
 */
using System;
using System.Collections.Generic;
using ColdWarSpyLib;
using static ColdWarSpyLib.Utility;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Input;
using WpfGameLib;
using CommonLib;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for HallOfFameWindow.xaml
    /// </summary>
    public partial class HallOfFameWindow : Window
    {
        /// <summary>
        /// These strings are both the combo box items and the keys OrderSpies matches against the
        /// selected value, so each option needs an entry in both places.
        /// </summary>
        public const string NAME_ASCENDING = "Name Ascending";
        public const string NAME_DESCENDING = "Name Descending";
        public const string LEVEL_ASCENDING = "Level Ascending";
        public const string LEVEL_DESCENDING = "Level Descending";
        public const string SPECIALITY_ASCENDING = "Specialty";
        public const string HITPOINTS_ASCENDING = "Hit Points Ascending";

        /// <summary>
        /// FillGrid fills from column 0 rightward for LEFT; any other value, CENTER included, fills
        /// from the last column leftward.
        /// </summary>
        public enum Direction
        {
            LEFT, RIGHT, CENTER
        }

        /// <summary>
        /// Caller's callback, given the clicked spy and the message list; true lets the window move
        /// the map and close.
        /// </summary>
        Func<object, List<ResultLine>, bool> mIsOkayToExit;
        public Side PriSide;
        public Side SecSide;
        BoardUc mMap1;
        List<ResultLine> mMsgs;
        public SpyItem ChosenSpy;
        /// <summary>
        /// A page is 4 rows by 5 columns, so at most 20 spies show per side; the paging checks also
        /// divide counts by mMaxCol.
        /// </summary>
        int mMaxRow = 4, mMaxCol = 5;
        /// <summary>
        /// First shown row of each side's sorted list, counted in rows of mMaxCol spies, so start
        /// row 2 begins at spy index 10.
        /// </summary>
        int mPriStartRow;
        int mSecStartRow;

        public HallOfFameWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets ChosenSpy so a fresh showing starts with no choice, stores the caller's objects,
        /// then fills the sort list and grids.
        /// </summary>
        public void Init(Side aPriSide, Side aSecSide, BoardUc aMap, Func<object, List<ResultLine>, bool> aIsOkayToExit, List<ResultLine> aMsgs, string aFooterMsg)
        {
            ChosenSpy = null;

            PriSide = aPriSide;
            SecSide = aSecSide;
            mMap1 = aMap;
            mIsOkayToExit = aIsOkayToExit;
            mMsgs = aMsgs;
            sortCb.Items.Add(NAME_ASCENDING);
            sortCb.Items.Add(NAME_DESCENDING);
            sortCb.Items.Add(LEVEL_ASCENDING);
            sortCb.Items.Add(LEVEL_DESCENDING);
            sortCb.Items.Add(SPECIALITY_ASCENDING);
            sortCb.Items.Add(HITPOINTS_ASCENDING);
            // Setting the index raises sortCb_SelectionChanged, which fills the grids once before
            // the labels are set and the grids are filled again below.
            sortCb.SelectedIndex = 0;

            // Any side other than US, UNKNOWN included, gets the Soviet and Warsaw Pact labels.
            if (PriSide == Side.US)
            {
                priLbl.Content = "U.S.";
                secLbl.Content = "NATO";
            }
            else
            {
                priLbl.Content = "Soviet";
                secLbl.Content = "WARSAW PACT";
            }

            FillGrids();
            SetUpDownButtons();

            // A null footer leaves the instruction label's existing content untouched.
            if (aFooterMsg != null)
            {
                instrucLbl.Content = aFooterMsg;
                instrucLbl.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// A new order starts both lists at their first row, so the first page of the new order is
        /// shown.
        /// </summary>
        private void sortCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            mPriStartRow = 0;
            mSecStartRow = 0;
            FillGrids();
            SetUpDownButtons();
        }

        /// <summary>
        /// Lists are fetched anew from Work.Locations each time, so the grids follow the current
        /// game state, and both sides are rebuilt even when only one pages.
        /// </summary>
        private void FillGrids()
        {
            List<SpyItem> priSpies = Work.Locations.GetAllSpiesOfSide(PriSide);
            if(PriSide!=Side.UNKNOWN)
                RemoveUnidentified(priSpies);
            OrderSpies(priSpies);
            FillGrid(priSpies, priGrid, mPriStartRow, Direction.LEFT);

            List<SpyItem> secSpies = Work.Locations.GetAllSpiesOfSide(SecSide);
            // Filtering of the second side is gated on PriSide, so both lists show everyone only
            // when the primary side is UNKNOWN.
            if(PriSide!=Side.UNKNOWN)
                RemoveUnidentified(secSpies);
            OrderSpies(secSpies);
            FillGrid(secSpies, secGrid, mSecStartRow, Direction.LEFT);
        }

        // None side is special, show everyone
        private void RemoveUnidentified(List<SpyItem> spies)
        {
            // Walks backward so RemoveAt does not shift the items still to be checked.
            for (int i = spies.Count - 1; i >= 0; i--)
            {
                SpyItem si = spies[i];
                // Only levels ordered below PARTIAL are removed; PARTIAL and above stay.
                if (si.IdentLevel < SpyItem.IdentificationLevel.PARTIAL)
                {
                    spies.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Sorts in place; if no listed option is selected, the list keeps the order Work.Locations
        /// returned. List.Sort is not stable, so spies with equal keys may change places between
        /// refills.
        /// </summary>
        private void OrderSpies(List<SpyItem> spies)
        {
            // Order the list only on the Visible ones so that paging works.
            switch (sortCb.SelectedValue as string)
            {
                case NAME_ASCENDING:
                    spies.Sort(NameAscending);
                    break;
                case NAME_DESCENDING:
                    spies.Sort(NameDescending);
                    break;
                case LEVEL_ASCENDING:
                    spies.Sort(LevelAscending);
                    break;
                case LEVEL_DESCENDING:
                    spies.Sort(LevelDescending);
                    break;
                case SPECIALITY_ASCENDING:
                    spies.Sort(SpecialityAscending);
                    break;
                case HITPOINTS_ASCENDING:
                    spies.Sort(HitPointsAscending);
                    break;
            }
        }

        /// <summary>
        /// Each comparer orders by one spy property; the descending ones swap the arguments instead
        /// of negating the result.
        /// </summary>
        int NameAscending(SpyItem x, SpyItem y)
        {
            return x.NameValue.CompareTo(y.NameValue);
        }

        int NameDescending(SpyItem x, SpyItem y)
        {
            return y.NameValue.CompareTo(x.NameValue);
        }

        int LevelAscending(SpyItem x, SpyItem y)
        {
            return x.ExpLevel.CompareTo(y.ExpLevel);
        }

        int LevelDescending(SpyItem x, SpyItem y)
        {
            return y.ExpLevel.CompareTo(x.ExpLevel);
        }

        /// <summary>
        /// Uses the Specialty value's own CompareTo ordering, not the display strings.
        /// </summary>
        int SpecialityAscending(SpyItem x, SpyItem y)
        {
            return x.Specialty.CompareTo(y.Specialty);
        }

        int HitPointsAscending(SpyItem x, SpyItem y)
        {
            return x.HitPoints.CompareTo(y.HitPoints);
        }

        private void SetUpDownButtons()
        {
            // Counts the spies the grids show, filtered as FillGrids filters them.
            List<SpyItem> priSpies = Work.Locations.GetAllSpiesOfSide(PriSide);
            List<SpyItem> secSpies = Work.Locations.GetAllSpiesOfSide(SecSide);
            if (PriSide != Side.UNKNOWN) { RemoveUnidentified(priSpies); RemoveUnidentified(secSpies); }

            // For example, with 23 spies 23 / 5 = 4, so the down button stays visible until the
            // start row reaches 4.
            priDownBtn.Visibility = PriCanGoDown(priSpies.Count) ? Visibility.Visible : Visibility.Hidden;
            secDownBtn.Visibility = SecCanGoDown(secSpies.Count) ? Visibility.Visible : Visibility.Hidden;

            priUpBtn.Visibility = PriCanGoUp(priSpies.Count) ? Visibility.Visible : Visibility.Hidden;
            secUpBtn.Visibility = SecCanGoUp(secSpies.Count) ? Visibility.Visible : Visibility.Hidden;
        }

        private bool PriCanGoDown(int aCount)
        {
            return mPriStartRow < (aCount / mMaxCol);
        }

        private bool SecCanGoDown(int aCount)
        {
            return mSecStartRow < (aCount / mMaxCol);
        }

        /// <summary>
        /// Up depends only on the start row being above 0, so the count is not consulted.
        /// </summary>
        private bool PriCanGoUp(int aCount)
        {
            return mPriStartRow > 0;
        }

        private bool SecCanGoUp(int aCount)
        {
            return mSecStartRow > 0;
        }

        /// <summary>
        /// Clears the grid and places one button per spy from index aStartRow * mMaxCol, e.g. start
        /// row 2 begins at index 10. It stops after the last grid cell is filled or the list ends,
        /// so at most 20 buttons are added.
        /// </summary>
        private void FillGrid(List<SpyItem> spies, Grid aGrid, int aStartRow /* index into List*/, Direction aDir)
        {
            int maxRow = mMaxRow;
            int maxCol = mMaxCol;

            int row = 0;
            int col = aDir == Direction.LEFT ? 0 : maxCol-1;

            aGrid.Children.Clear();
            for (int i = aStartRow * mMaxCol; i < spies.Count; i++)
            {
                // Fixed-size cell whose fill becomes the spy's rendered stat image in Set.
                Rectangle rect = new Rectangle
                {
                    Height = 165,
                    Width = 100,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                Set(rect, spies[i]);
                // Spaces and hyphens become underscores so the name is a valid element Name; the
                // spy's own name goes in Tag for the click handler.
                string name = ColdWarSpyLib.Utility.SpaceToUnderscore(spies[i].NameValue);
                Button btn = new Button { Content = rect, Name = name, Tag = spies[i].NameValue };
                btn.PreviewMouseLeftButtonUp += Btn_PreviewMouseLeftButtonUp;
                aGrid.Children.Add(btn);
                Grid.SetRow(btn, row);
                Grid.SetColumn(btn, col);
                // Left-to-right: after the last column, wrap to the next row; once row passes the
                // last row, the break leaves remaining spies for later pages.
                if (aDir == Direction.LEFT)
                {
                    col++;
                    if (col > maxCol - 1)
                    {
                        row++;
                        if (row > maxRow - 1)
                            break;
                        col = 0;
                    }
                }
                else
                {
                    // Right-to-left mirror of the branch above, wrapping back to the last column.
                    col--;
                    if (col < 0)
                    {
                        row++;
                        if (row > maxRow - 1)
                            break;
                        col = maxCol-1;
                    }
                }
            }
        }

        // name will be of the form Corny_Joe
        private void Btn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only buttons built by FillGrid carry a spy name in Tag, so other senders are
            // ignored.
            Button btn = sender as Button;
            if (btn == null)
                return;
            // ChosenSpy is cleared again when the caller refuses the spy, so closing the window
            // afterwards reports no choice.
            ChosenSpy = Work.Locations.GetSpyByName((string)btn.Tag, out Location loc);
            // Without a location there is nothing to scroll the map to, so the window stays open.
            if (loc == null)
                return;

            // Clicking on a spy shows where it is below.
            int px = -((int)loc.AbsoluteLocation.X -1300);
            int py = -((int)loc.AbsoluteLocation.Y - 400);
            // The callback decides whether this spy is acceptable; only a true result moves the
            // map and closes.
            if (mIsOkayToExit(ChosenSpy, mMsgs))
            {
                // Marking the preview event handled stops the mouse-up from routing further.
                e.Handled = true;
                mMap1.AdjustToPosition(px, py);
                Close();
            }
            else
                ChosenSpy = null;
        }

        /// <summary>
        /// Builds the spy's stat grid, renders it through RectCanvas under the key "spy_" plus
        /// IdValue (e.g. "spy_7"), and copies only that rectangle's Fill into aRect.
        /// </summary>
        public void Set(Rectangle aRect, SpyItem aSpy)
        {
            // to make instantiation faster, we do it this was so we aren't instantiating objects
            // we don't need like restautants, spy.

            object figure = aSpy.GetIdentFigure();
            Side side = aSpy.GetIdentSide();
            Grid g = SpyItem.CreateSpyStatGrid(aSpy, false,false,true,true);
            string imKey = "spy_" + aSpy.IdValue;
            Rectangle rect = RectCanvas.CreateImageRectangle(g, imKey, imKey);
            aRect.Fill = rect.Fill;

            string name = aSpy.GetIdentName();
            string exp = aSpy.GetExperienceString();
            string spc = aSpy.GetSpecialtyString();
        }

        /// <summary>
        /// Moves the primary list back two rows (10 spies) and clamps at 0, so start row 1 goes to
        /// 0 rather than -1.
        /// </summary>
        private void priUpBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mPriStartRow-=2;
            if (mPriStartRow < 0)
                mPriStartRow = 0;
            FillGrids();
            SetUpDownButtons();
        }

        private void secUpBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mSecStartRow -= 2;
            if (mSecStartRow < 0)
                mSecStartRow = 0;
            FillGrids();
            SetUpDownButtons();
        }

        private void priDownBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mPriStartRow += 2;
            // Clamp to the last row that could hold a shown spy; e.g. 23 spies caps the start at
            // row 4.
            List<SpyItem> priSpies = Work.Locations.GetAllSpiesOfSide(PriSide);
            if (PriSide != Side.UNKNOWN) RemoveUnidentified(priSpies);
            int count = priSpies.Count / mMaxCol;
            if (mPriStartRow >= count)
                mPriStartRow = count;
            FillGrids();
            SetUpDownButtons();
        }

        private void secDownBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mSecStartRow += 2;
            // Same clamp as the primary side, based on the second side's shown spies.
            List<SpyItem> secSpies = Work.Locations.GetAllSpiesOfSide(SecSide);
            if (PriSide != Side.UNKNOWN) RemoveUnidentified(secSpies);
            int count = secSpies.Count / mMaxCol;
            if (mSecStartRow >= count)
                mSecStartRow = count;
            FillGrids();
            SetUpDownButtons();
        }
    }
}
