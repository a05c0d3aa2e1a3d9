/*
 * Holds a title and a bitmap image, the pair SpecialtyWindow shows for each entry in its specialty
 * list.
 */
namespace ColdWarSpy
{
    public class MovieData
    {
        private string _Title;
        private System.Windows.Media.Imaging.BitmapImage _ImageData;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public System.Windows.Media.Imaging.BitmapImage ImageData
        {
            get { return _ImageData; }
            set { _ImageData = value; }
        }

    }
}
