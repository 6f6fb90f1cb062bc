using JalteNia.Behaviors;
using JalteNia.Renderers;
using JalteNia.ViewModels.Forms;
using SOMEnterprise;
using Xamarin.Forms;

namespace JalteNia.Views.Forms
{
    public partial class PatientVisitForm : ContentPage
    {
        private PatientVisitFormViewModel viewModel;
        private SwipeFormStackLayoutBehavior bSwipeNextPage;
        private SwipeFormStackLayoutBehavior bSwipeNextPage2;
        private Label lblSteps;
        private TapGestureRecognizer tgrNextPage;

        public PatientVisitForm()
        {
            InitializeComponent();
            // Botswana sites and users choose a form (X-ray) before the reason for the visit.
            if (Security.CurrentSiteIsBotswanaSite || Security.CurrentUser?.IsBotswanaUser == true)
            {
                string selectFormPage = "JalteNia.Views.Forms.SelectFormPage";
                tgrNextPage.CommandParameter = selectFormPage;
                bSwipeNextPage.NextPage = selectFormPage;
                bSwipeNextPage2.NextPage = selectFormPage;
            }
        }

        private class AttachmentTemplateLoader
        {
            public object[] parentValues;
            public PatientVisitForm root;

            // One tile per AttachmentStream: its thumbnail, a play mark for a video, a tap for the item actions.
            public object LoadDataTemplate()
            {
                var image = new Image { Aspect = Aspect.AspectFill };
                image.SetBinding(Image.SourceProperty, "thumbnail");
                var videoMark = new FAIconLabel
                {
                    Text = FAIconLabel.Icon.Play_Circle,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                videoMark.SetBinding(VisualElement.IsVisibleProperty, "isVideo");
                var tap = new TapGestureRecognizer { Command = root.viewModel.ShowItemActionsCommand };
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                var tile = new Grid { Children = { image, videoMark } };
                tile.GestureRecognizers.Add(tap);
                return tile;
            }
        }
    }
}
