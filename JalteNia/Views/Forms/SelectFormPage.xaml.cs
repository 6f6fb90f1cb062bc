/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using JalteNia.Renderers;
using JalteNia.ViewModels.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectFormPage : ContentPage
    {
        public SelectFormPage()
        {
            // Builds the XAML-declared controls, so named elements stay null until this call.
            InitializeComponent();
        }
    }
}
