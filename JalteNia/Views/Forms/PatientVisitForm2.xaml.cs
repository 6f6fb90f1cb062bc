using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientVisitForm2 : ContentPage
    {
        public PatientVisitForm2()
        {
            InitializeComponent();
        }
    }
}
