using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IOSTopBarControl : ContentView
    {
        public IOSTopBarControl()
        {
            InitializeComponent();
        }
    }
}
