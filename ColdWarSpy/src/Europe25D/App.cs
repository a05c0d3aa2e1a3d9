/*
 * Application class whose constructor only calls the base WPF Application constructor.
 */
namespace Europe25D
{
    public class App : System.Windows.Application
    {
        public App() : base()
        {
        }
    }
}
