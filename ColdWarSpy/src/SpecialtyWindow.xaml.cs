/*
 * Dialog for choosing a spy's specialty from five image-and-title entries. The constructor fills
 * the list. Init then shows the spy's name and level and preselects its current specialty. Select
 * maps the selected list index back to a mission type in SelectedSpecialty and closes. The list's
 * entry order and the two index mapping methods must stay in step.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using ColdWarSpyLib;
using System.Windows;

namespace ColdWarSpy
{
    /// <summary>
    /// Interaction logic for SpecialtyWindow.xaml
    /// </summary>
    public partial class SpecialtyWindow : Window
    {
        /// <summary>
        /// Titles shown on the five list entries.
        /// </summary>
        public const string SPEC_ASSASSINATE = "Assassination";
        public const string SPEC_SEDUCE = "Seduction";
        public const string SPEC_KIDNAP = "Kidnapping";
        public const string SPEC_WRECK = "Demolition";
        public const string SPEC_INVESTIGATE = "Investigation";

        List<ResultLine> mMsgs;
        /// <summary>
        /// Read by the caller after the window closes; if it closes without Select, it still holds
        /// the specialty Init copied from the spy.
        /// </summary>
        public SpyItem.MissionType SelectedSpecialty;

        public SpecialtyWindow()
        {
            InitializeComponent();

            // Create the ListView items in code. You could do this in XAML instead.
            TvBox.ItemsSource = new MovieData[] {
            new MovieData{
                Title = SPEC_ASSASSINATE,
                ImageData=      LoadImage(@"Images\Misc\assass30.png")
            },
            new MovieData{
                Title = SPEC_SEDUCE,
                ImageData=      LoadImage(@"Images\Misc\seduce30.png")
            },
            new MovieData{
                Title = SPEC_KIDNAP,
                ImageData=      LoadImage(@"Images\Misc\blind30.png")
            },
            new MovieData{
                Title = SPEC_WRECK,
                ImageData=      LoadImage(@"Images\Misc\wreck30.png")
            },
            new MovieData{
                Title = SPEC_INVESTIGATE,
                ImageData=      LoadImage(@"Images\Misc\magnify30.png")
            }
            };
        }

        System.Windows.Media.Imaging.BitmapImage LoadImage(string filename)
        {
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/" + filename));
        }

        public void Init(SpyItem aSi, List<ResultLine> aMsgs)
        {
            mMsgs = aMsgs;
            // Shows the name with the level, e.g. a level 3 spy gets " (L3)" appended.
            spyNameLbl.Content = aSi.NameValue + " (L" + aSi.ExpLevel + ")";
            spySpecLbl.Content = aSi.Specialty;
            SelectedSpecialty = aSi.Specialty;
            int i = SpecialtyToIndex(aSi.Specialty);
            // A specialty with no list entry maps to -1 and selects the first entry instead.
            TvBox.SelectedIndex = i >= 0 ? i : 0;
        }

        /// <summary>
        /// Inverse of IndexToSpecialty; any mission type without a case, NONE included, returns -1.
        /// </summary>
        int SpecialtyToIndex(SpyItem.MissionType aSpecialty)
        {
            switch (aSpecialty)
            {
                case SpyItem.MissionType.ASSASSINATE:
                    return 0;
                case SpyItem.MissionType.SEDUCE:
                    return 1;
                case SpyItem.MissionType.KIDNAP:
                    return 2;
                case SpyItem.MissionType.WRECK:
                    return 3;
                case SpyItem.MissionType.INVESTIGATE:
                    return 4;
                default:
                    return -1;
            }
        }
        /// <summary>
        /// Any index outside 0 to 4, including -1 for no selection, yields NONE.
        /// </summary>
        SpyItem.MissionType IndexToSpecialty(int aIdx)
        {
            switch (aIdx)
            {
                case 0:
                    return SpyItem.MissionType.ASSASSINATE;
                case 1:
                    return SpyItem.MissionType.SEDUCE;
                case 2:
                    return SpyItem.MissionType.KIDNAP;
                case 3:
                    return SpyItem.MissionType.WRECK;
                case 4:
                    return SpyItem.MissionType.INVESTIGATE;
                default:
                    return SpyItem.MissionType.NONE;
            }
        }

        private void selectBtn_Click(object sender, RoutedEventArgs e)
        {
            int idx = TvBox.SelectedIndex;
            // If the user cleared the selection, SelectedSpecialty becomes NONE rather
            // than keeping the old value.
            SelectedSpecialty = IndexToSpecialty(idx);

            Close();
        }
    }
}
