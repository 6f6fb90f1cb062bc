/*
 * Builds the first page of the patient visit form in code: a header with title, step text, patient
 * info and previous/next arrows, a camera bar, tappable instruction cards, a three-column square
 * grid of attachments, and a busy indicator. Every binding path resolves against the
 * PatientVisitFormViewModel set as BindingContext. The swipe behaviors and the next arrow's
 * command parameter all name the same next page.
 */
namespace JalteNia.Views.Forms {
    using AiForms.Layouts;
    using JalteNia.Behaviors;
    using JalteNia.Localization;
    using JalteNia.Renderers;
    using JalteNia.ViewModels.Forms;
    using JalteNia.Views.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class PatientVisitForm : ContentPage {
        /// <summary>
        /// The root is an AbsoluteLayout, so the activity indicator, added after mainStack, is
        /// drawn over it; both fill the page through proportional bounds (0, 0, 1, 1).
        /// </summary>
        private void InitializeComponent() {
            viewModel = new PatientVisitFormViewModel();
            BackgroundColor = FindResource<Color>("Primary");
            BindingContext = viewModel;

            var pageLayout = new AbsoluteLayout();

            var mainStack = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));
            bSwipeNextPage = new SwipeFormStackLayoutBehavior {
                NextPage = "JalteNia.Views.Forms.PatientVisitForm2",
                PreviousPage = "",
                formBaseViewModel = viewModel
            };
            mainStack.Behaviors.Add(bSwipeNextPage);

            var headerGrid = new Grid { BackgroundColor = FindResource<Color>("PrimaryLight") };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var topBar = new IOSTopBarControl();
            Grid.SetRow(topBar, 0);
            Grid.SetColumn(topBar, 0);
            headerGrid.Children.Add(topBar);

            var titleLabel = new Label {
                Style = FindResource<Style>("Header1"),
                Text = Translate("TitlePatientVisitForm"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumn(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);

            lblSteps = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("PatientVisitFormPage1")
            };
            Grid.SetRow(lblSteps, 2);
            Grid.SetColumn(lblSteps, 1);
            headerGrid.Children.Add(lblSteps);

            var patientInfoLabel = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            patientInfoLabel.SetBinding(Label.TextProperty, "CurrentPatientInfoDisplay");
            Grid.SetRow(patientInfoLabel, 3);
            Grid.SetColumn(patientInfoLabel, 1);
            headerGrid.Children.Add(patientInfoLabel);

            var previousPageFrame = CreateIconFrame(CreateTap("PrevPageCommand"), FAIconLabel.Icon.Arrow_Left);
            previousPageFrame.VerticalOptions = LayoutOptions.Center;
            previousPageFrame.HorizontalOptions = LayoutOptions.Start;
            Grid.SetRow(previousPageFrame, 1);
            Grid.SetColumn(previousPageFrame, 0);
            Grid.SetRowSpan(previousPageFrame, 3);
            headerGrid.Children.Add(previousPageFrame);

            tgrNextPage = CreateTap("NextPageCommand");
            tgrNextPage.CommandParameter = "JalteNia.Views.Forms.PatientVisitForm2";
            var nextPageFrame = CreateIconFrame(tgrNextPage, FAIconLabel.Icon.Arrow_Right);
            nextPageFrame.VerticalOptions = LayoutOptions.Center;
            nextPageFrame.HorizontalOptions = LayoutOptions.End;
            Grid.SetRow(nextPageFrame, 1);
            Grid.SetColumn(nextPageFrame, 2);
            Grid.SetRowSpan(nextPageFrame, 3);
            headerGrid.Children.Add(nextPageFrame);

            mainStack.Children.Add(headerGrid);

            var cameraBar = new Grid();
            cameraBar.SetBinding(VisualElement.IsVisibleProperty, "ShowCameraBar");
            cameraBar.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            cameraBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cameraBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cameraBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cameraBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var takePictureFrame = CreateIconFrame(CreateTap("TakePictureCommand"), FAIconLabel.Icon.Camera);
            Grid.SetRow(takePictureFrame, 0);
            Grid.SetColumn(takePictureFrame, 0);
            cameraBar.Children.Add(takePictureFrame);

            var selectPictureFrame = CreateIconFrame(CreateTap("SelectPictureCommand"), FAIconLabel.Icon.FileImage);
            Grid.SetRow(selectPictureFrame, 0);
            Grid.SetColumn(selectPictureFrame, 1);
            cameraBar.Children.Add(selectPictureFrame);

            var takeVideoFrame = CreateIconFrame(CreateTap("TakeVideoCommand"), FAIconLabel.Icon.VideoCamera);
            Grid.SetRow(takeVideoFrame, 0);
            Grid.SetColumn(takeVideoFrame, 2);
            cameraBar.Children.Add(takeVideoFrame);

            var selectVideoFrame = CreateIconFrame(CreateTap("SelectVideoCommand"), FAIconLabel.Icon.FileVideo);
            Grid.SetRow(selectVideoFrame, 0);
            Grid.SetColumn(selectVideoFrame, 3);
            cameraBar.Children.Add(selectVideoFrame);

            mainStack.Children.Add(cameraBar);

            var instructionsScroll = new ScrollView {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            instructionsScroll.SetBinding(VisualElement.IsVisibleProperty, "ShowCameraInstructions");

            var instructionsStack = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            AbsoluteLayout.SetLayoutFlags(instructionsStack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(instructionsStack, new Rectangle(0, 0, 1, 1));
            bSwipeNextPage2 = new SwipeFormStackLayoutBehavior {
                NextPage = "JalteNia.Views.Forms.PatientVisitForm2",
                PreviousPage = "",
                formBaseViewModel = viewModel
            };
            instructionsStack.Behaviors.Add(bSwipeNextPage2);

            instructionsStack.Children.Add(CreateInstructionFrame("TakePictureCommand", FAIconLabel.Icon.Camera, "CaptureNewImage"));
            instructionsStack.Children.Add(CreateInstructionFrame("SelectPictureCommand", FAIconLabel.Icon.FileImage, "SelectExistingImage"));
            instructionsStack.Children.Add(CreateInstructionFrame("TakeVideoCommand", FAIconLabel.Icon.VideoCamera, "CaptureNewVideo"));
            instructionsStack.Children.Add(CreateInstructionFrame("SelectVideoCommand", FAIconLabel.Icon.FileVideo, "SelectExistingVideo"));

            instructionsScroll.Content = instructionsStack;
            mainStack.Children.Add(instructionsScroll);

            var attachmentsScroll = new ScrollView {
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var attachmentsLayout = new RepeatableWrapLayout();
            attachmentsLayout.SetBinding(RepeatableWrapLayout.ItemsSourceProperty, "Attachments");
            attachmentsLayout.SetValue(WrapLayout.SpacingProperty, 1.0);
            attachmentsLayout.SetValue(WrapLayout.UniformColumnsProperty, 3);
            attachmentsLayout.SetValue(WrapLayout.IsSquareProperty, true);
            attachmentsLayout.Behaviors.Add(new SwipeFormAiFormsRLBehavior {
                NextPage = "JalteNia.Views.Forms.PatientVisitForm2",
                PreviousPage = "",
                formBaseViewModel = viewModel
            });

            var attachmentTemplate = new DataTemplate();
            var attachmentTemplateLoader = new AttachmentTemplateLoader();
            attachmentTemplateLoader.parentValues = new object[] {
                attachmentTemplate,
                attachmentsLayout,
                attachmentsScroll,
                mainStack,
                pageLayout,
                this
            };
            attachmentTemplateLoader.root = this;
            ((IDataTemplate)attachmentTemplate).LoadTemplate = attachmentTemplateLoader.LoadDataTemplate;
            attachmentsLayout.SetValue(RepeatableWrapLayout.ItemTemplateProperty, attachmentTemplate);

            attachmentsScroll.Content = attachmentsLayout;
            mainStack.Children.Add(attachmentsScroll);

            pageLayout.Children.Add(mainStack);

            var activityIndicator = new ActivityIndicator {
                Color = FindResource<Color>("ActivityIndicatorColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "ShowActivityIndicator");
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 1, 1));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.All);
            pageLayout.Children.Add(activityIndicator);

            Content = pageLayout;
        }

        /// <summary>
        /// Only a path is bound, so the command comes from the inherited binding context; a
        /// misspelled path leaves the tap doing nothing.
        /// </summary>
        private static TapGestureRecognizer CreateTap(string commandPath) {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        private Frame CreateIconFrame(TapGestureRecognizer tap, string icon) {
            var frame = new Frame { Style = FindResource<Style>("FlatFrame") };
            frame.GestureRecognizers.Add(tap);
            frame.Content = new FAIconLabel {
                Style = FindResource<Style>("FrameLabelIcon"),
                Text = icon
            };
            return frame;
        }

        private Frame CreateInstructionFrame(string commandPath, string icon, string textKey) {
            var frame = new Frame {
                Margin = FindResource<Thickness>("DefaultMargin"),
                BackgroundColor = FindResource<Color>("inHeaderItem")
            };
            frame.GestureRecognizers.Add(CreateTap(commandPath));

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The icon and the label are InputTransparent so that taps on them reach the frame's
            // recognizer.
            var iconButton = new FAIconButton {
                Style = FindResource<Style>("FAIconSize"),
                Text = icon,
                InputTransparent = true
            };
            Grid.SetRow(iconButton, 0);
            Grid.SetColumn(iconButton, 0);
            grid.Children.Add(iconButton);

            var label = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate(textKey),
                InputTransparent = true
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// Page resources win; otherwise the application dictionary's indexer throws on a missing
        /// key, and a mismatched T throws on the cast.
        /// </summary>
        private T FindResource<T>(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }

        private static string Translate(string key) {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
