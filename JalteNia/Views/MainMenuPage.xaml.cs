/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using JalteNia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalteNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public MainMenuPage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
