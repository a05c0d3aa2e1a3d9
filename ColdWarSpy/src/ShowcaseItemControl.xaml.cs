/*
 * Shows one figure in a showcase row; the control stays blank until Init is called, which sets
 * both labels and the five side images, one for each of US, NATO, Soviet, Warsaw Pact and other.
 */
using System.Windows.Controls;
using ColdWarSpyLib;

namespace ColdWarSpy
{
    public partial class ShowcaseItemControl : UserControl
    {
        public ShowcaseItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows one figure: its name, its gender and its picture for each side, as the game
        /// draws them (SpyItem.GetSpyImage).
        /// </summary>
        public void Init(FigureItem aFigure)
        {
            nameLbl.Content = aFigure.NameValue;
            genderLbl.Content = aFigure.GenderValue;
            // Every side is drawn with MissionType.NONE, so the five pictures differ only by side.
            usImg.Source = SpyItem.GetSpyImage(aFigure.NameValue, Utility.Side.US, SpyItem.MissionType.NONE);
            natoImg.Source = SpyItem.GetSpyImage(aFigure.NameValue, Utility.Side.NATO, SpyItem.MissionType.NONE);
            sovImg.Source = SpyItem.GetSpyImage(aFigure.NameValue, Utility.Side.SOVIET, SpyItem.MissionType.NONE);
            wpImg.Source = SpyItem.GetSpyImage(aFigure.NameValue, Utility.Side.WARSAWPACT, SpyItem.MissionType.NONE);
            otherImg.Source = SpyItem.GetSpyImage(aFigure.NameValue, Utility.Side.OTHER, SpyItem.MissionType.NONE);
        }
    }
}
