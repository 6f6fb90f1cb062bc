using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPatientForm : ContentPage
    {
        public SelectPatientForm()
        {
            InitializeComponent();
        }
    }
}
