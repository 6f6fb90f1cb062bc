using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
