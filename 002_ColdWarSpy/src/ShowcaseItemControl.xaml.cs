using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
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
        /// Shows one figure: its name, its gender and its picture for each side. The file values
        /// must be absolute URIs, as for SpyItem.GetSpyImage; any other value throws here.
        /// </summary>
        public void Init(FigureItem aFigure)
        {
            nameLbl.Content = aFigure.NameValue;
            genderLbl.Content = aFigure.GenderValue;
            usImg.Source = new BitmapImage(new Uri(aFigure.UsFileValue));
            natoImg.Source = new BitmapImage(new Uri(aFigure.NatoFileValue));
            sovImg.Source = new BitmapImage(new Uri(aFigure.SovFileValue));
            wpImg.Source = new BitmapImage(new Uri(aFigure.WpFileValue));
            otherImg.Source = new BitmapImage(new Uri(aFigure.OtherFileValue));
        }
    }
}
