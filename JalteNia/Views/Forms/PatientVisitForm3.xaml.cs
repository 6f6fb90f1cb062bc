using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientVisitForm3 : ContentPage
    {
        public PatientVisitForm3()
        {
            InitializeComponent();
        }
    }
}
