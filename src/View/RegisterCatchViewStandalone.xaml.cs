/*
 * Builds the catch registration page in code as a scrolling grid. The grid holds a framed input
 * stack, an error popup and a footer with the save button. Each control binds by property name to
 * whatever BindingContext holds, so a renamed view model property silently drops its binding. The
 * full constructor creates the view model, sets it as BindingContext and listens for its
 * "ScrollToTop" message; the parameterless one only builds the layout.
 */
using AlsaNex.Common.CustomControls;
using AlsaNex.Common.Language;
using AlsaNex.UserControls.Photo;
using AlsaNex.ViewModel;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ProgressBar;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterCatchViewStandaloneView : ContentPage
    {
        private readonly RegisterCatchViewModelStandalone _viewModel;
        private bool _firstLoad = true;
        private ScrollView ScrollViewReg;
        private StackLayout InputStack;
        private Entry TextboxWeight;
        private Entry TextboxLbs;
        private Entry TextboxOz;
        private Entry TextboxLength;
        private Entry TextboxNote;
        private SfAutoComplete TextboxBait;
        /// <summary>
        /// Opens while ErrorTextVisible is true, and StaysOpen keeps it open when the user taps
        /// outside it.
        /// </summary>
        private SfPopupLayout popUpLayout;

        public RegisterCatchViewStandaloneView()
        {
            InitializeComponent();
        }

        public RegisterCatchViewStandaloneView(AddPhotoControlViewModel addPhotoViewModel, int? tournamentId, bool defaultPersonalLog)
        {
            InitializeComponent();
            _viewModel = new RegisterCatchViewModelStandalone(addPhotoViewModel, tournamentId, defaultPersonalLog);
            BindingContext = _viewModel;

            // Only this page's view model scrolls it, so the competition error comes into view.
            MessagingCenter.Subscribe<RegisterCatchViewModelStandalone>(this, "ScrollToTop", sender =>
            {
                // Scrolls with animation to the origin on the UI thread, whichever thread sends
                // the message.
                Device.BeginInvokeOnMainThread(async () => await ScrollViewReg.ScrollToAsync(0, 0, true));
            }, _viewModel);
        }

        protected override async void OnAppearing()
        {
            // Loads on the first appearance only, since loading resets the species and competition
            // picks.
            if (_firstLoad)
            {
                // Cleared before the await, so a second appearance during loading does not start
                // another load.
                _firstLoad = false;
                await _viewModel.PopulateTouramentsAndFishtypes();
            }

            // On the first appearance this runs only after the load finishes.
            base.OnAppearing();
        }

        private void InitializeComponent()
        {
            BackgroundColor = (Color)Resource("ListviewBackgroundColor");
            Padding = new Thickness(10);
            Icon = "Pen.png";

            ScrollViewReg = new ScrollView { Margin = new Thickness(0, 0, 0, 20) };

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var frame = new CustomFrame
            {
                HasShadow = false,
                Margin = new Thickness(10)
            };
            frame.SetValue(CustomFrame.CornerRadiusProperty, 15d);

            InputStack = new StackLayout { Padding = new Thickness(10) };
            Grid.SetRow(InputStack, 0);

            var headerLayout = new StackLayout();
            var headline = new Label
            {
                Margin = new Thickness(0, 0, 0, 20),
                FontSize = 35,
                Text = Translate("RegisterCatchHeadline"),
                Style = (Style)Resource("LabelStyle")
            };
            headerLayout.Children.Add(headline);

            var busyIndicator = CreateProgressBar("IsBusy");
            busyIndicator.Margin = new Thickness(10, 0, 10, 0);
            headerLayout.Children.Add(busyIndicator);
            InputStack.Children.Add(headerLayout);

            var fishtypeLayout = CreateInputLayout();
            fishtypeLayout.Hint = Translate("CreateChooseFishtyp");
            fishtypeLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            var fishtypePicker = new Picker
            {
                TabIndex = 1,
                Style = (Style)Resource("PickerStyleNoBackground"),
                ItemDisplayBinding = new Binding("Name"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            fishtypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedFishtype", BindingMode.TwoWay);
            fishtypePicker.SetBinding(Picker.ItemsSourceProperty, "AvailableFishtypes", BindingMode.TwoWay);
            fishtypePicker.SetBinding(IsEnabledProperty, "EnableInput");
            fishtypeLayout.InputView = fishtypePicker;
            InputStack.Children.Add(fishtypeLayout);

            var tournamentLayout = CreateInputLayout();
            tournamentLayout.Hint = Translate("ConnectWithChallenge");
            tournamentLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            tournamentLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "TournamentSelectedError");
            var tournamentPicker = new Picker
            {
                TabIndex = 2,
                Style = (Style)Resource("PickerStyleNoBackground"),
                ItemDisplayBinding = new Binding("Name"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            tournamentPicker.SetBinding(Picker.SelectedItemProperty, "SelectedTournament", BindingMode.TwoWay);
            tournamentPicker.SetBinding(Picker.ItemsSourceProperty, "AvailableTournaments", BindingMode.TwoWay);
            tournamentPicker.SetBinding(IsEnabledProperty, "EnableInput");
            tournamentLayout.InputView = tournamentPicker;
            InputStack.Children.Add(tournamentLayout);

            var weightLayout = CreateInputLayout();
            weightLayout.SetBinding(SfTextInputLayout.HintProperty, "WeightTextGram");
            weightLayout.SetBinding(IsVisibleProperty, "ShowSIWeight");
            weightLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "WeightError");
            weightLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "HasWeightError");
            TextboxWeight = CreateNumericEntry(3, "WeightTextGram", "Weight");
            weightLayout.InputView = TextboxWeight;
            InputStack.Children.Add(weightLayout);

            var imperialWeightLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            imperialWeightLayout.SetBinding(IsVisibleProperty, "ShowImperialWeight");

            var lbsLayout = CreateInputLayout();
            lbsLayout.SetBinding(SfTextInputLayout.HintProperty, "WeightTextLbs");
            lbsLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            lbsLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "WeightError");
            lbsLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "HasWeightError");
            TextboxLbs = CreateNumericEntry(3, "WeightTextLbs", "WeightLbs");
            lbsLayout.InputView = TextboxLbs;
            imperialWeightLayout.Children.Add(lbsLayout);

            var ozLayout = CreateInputLayout();
            ozLayout.SetBinding(SfTextInputLayout.HintProperty, "WeightTextOz");
            ozLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            ozLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "WeightError");
            ozLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "HasWeightError");
            TextboxOz = CreateNumericEntry(3, "WeightTextOz", "WeightOz");
            ozLayout.InputView = TextboxOz;
            imperialWeightLayout.Children.Add(ozLayout);
            InputStack.Children.Add(imperialWeightLayout);

            var lengthLayout = CreateInputLayout();
            lengthLayout.SetBinding(SfTextInputLayout.HintProperty, "LengthText");
            lengthLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            lengthLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "LengthError");
            lengthLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "HasLengthError");
            TextboxLength = CreateNumericEntry(4, "LengthText", "Length");
            lengthLayout.InputView = TextboxLength;
            InputStack.Children.Add(lengthLayout);

            var baitLayout = CreateInputLayout();
            baitLayout.Hint = Translate("RegEnterBait");
            baitLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            TextboxBait = new SfAutoComplete
            {
                SuggestionBoxPlacement = SuggestionBoxPlacement.Auto,
                TextColor = (Color)Resource("BelverexBlack"),
                FontFamily = (string)Resource("FontRobotoRegular"),
                TextSize = 14,
                TabIndex = 4,
                SuggestionMode = SuggestionMode.Contains
            };
            TextboxBait.SetBinding(SfAutoComplete.TextProperty, "Bait");
            TextboxBait.SetBinding(SfAutoComplete.DataSourceProperty, "AvailableBaits");
            baitLayout.InputView = TextboxBait;
            InputStack.Children.Add(baitLayout);

            var noteLayout = CreateInputLayout();
            noteLayout.Hint = Translate("RegEnterNote");
            noteLayout.SetBinding(IsVisibleProperty, "ShowInputField");
            TextboxNote = new Entry
            {
                Style = (Style)Resource("TextBoxStyleV2"),
                HorizontalOptions = LayoutOptions.Fill,
                ReturnType = ReturnType.Done
            };
            TextboxNote.SetBinding(Entry.TextProperty, "Note");
            TextboxNote.SetBinding(IsEnabledProperty, "EnableInput");
            noteLayout.InputView = TextboxNote;
            InputStack.Children.Add(noteLayout);

            var addPhotoControl = new AddPhotoControl();
            addPhotoControl.SetBinding(BindingContextProperty, "AddPhotoViewModel");
            InputStack.Children.Add(addPhotoControl);

            frame.Content = InputStack;
            grid.Children.Add(frame);

            popUpLayout = new SfPopupLayout
            {
                StaysOpen = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            popUpLayout.SetBinding(SfPopupLayout.IsOpenProperty, "ErrorTextVisible");
            var popupView = new PopupView
            {
                HeightRequest = 100,
                ShowHeader = true,
                HeaderTitle = " ",
                AnimationDuration = 300,
                AnimationMode = Syncfusion.XForms.PopupLayout.AnimationMode.SlideOnBottom,
                ShowFooter = false
            };
            var popupTemplate = new DataTemplate();
            var popupContent = new PopupContentTemplate
            {
                parentValues = new object[] { popupTemplate, popupView, popUpLayout, grid, ScrollViewReg, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)popupTemplate).LoadTemplate = popupContent.LoadDataTemplate;
            popupView.ContentTemplate = popupTemplate;
            popUpLayout.PopupView = popupView;
            grid.Children.Add(popUpLayout);

            var footerLayout = new StackLayout
            {
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(footerLayout, 1);
            footerLayout.Children.Add(CreateProgressBar("ShowIndicator"));

            var saveButton = new Button
            {
                Style = (Style)Resource("MainButtonStyle"),
                Text = Translate("Save"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            saveButton.SetBinding(Button.CommandProperty, "RegisterCatchCommand");
            saveButton.SetBinding(IsEnabledProperty, "EnableInput");
            footerLayout.Children.Add(saveButton);
            grid.Children.Add(footerLayout);

            ScrollViewReg.Content = grid;
            Content = ScrollViewReg;
        }

        private SfTextInputLayout CreateInputLayout()
        {
            // Hints float above the field even when it is empty, so the pickers always show their
            // labels.
            return new SfTextInputLayout
            {
                FocusedColor = (Color)Resource("AccentColorGreen"),
                IsHintAlwaysFloated = true,
                ContainerType = ContainerType.Filled,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
        }

        private Entry CreateNumericEntry(int tabIndex, string placeholderPath, string textPath)
        {
            var entry = new Entry
            {
                TabIndex = tabIndex,
                Style = (Style)Resource("TextBoxStyleV2"),
                Keyboard = Keyboard.Numeric,
                HorizontalOptions = LayoutOptions.Fill
            };
            entry.SetBinding(Entry.PlaceholderProperty, placeholderPath);
            // Entry text binds two-way by default, so typed digits reach the view model as they
            // are entered. For example, CreateNumericEntry(3, "WeightTextGram", "Weight") writes
            // to Weight and shows the WeightTextGram text both as the layout hint and as the
            // placeholder.
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetBinding(IsEnabledProperty, "EnableInput");
            return entry;
        }

        private SfLinearProgressBar CreateProgressBar(string visibilityPath)
        {
            var progressBar = new SfLinearProgressBar
            {
                AnimationDuration = 50,
                IsIndeterminate = true,
                ProgressColor = (Color)Resource("AccentColorGreen"),
                IndeterminateEasingEffect = IndeterminateEasingEffects.BounceOut
            };
            // The header bar passes IsBusy and the footer bar passes ShowIndicator; one flag
            // drives both the enabled state and the visibility.
            progressBar.SetBinding(IsEnabledProperty, visibilityPath);
            progressBar.SetBinding(IsVisibleProperty, visibilityPath);
            return progressBar;
        }

        private static string Translate(string key)
        {
            // Evaluates the translate markup extension directly, with no service provider, to get
            // the text for the key.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static object Resource(string key)
        {
            // Reads from the application-wide dictionary, so Application.Current and its resources
            // must exist when the page is built.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the body of the error popup, which takes the popup layout's binding context.
        /// </summary>
        private class PopupContentTemplate
        {
            public object[] parentValues;
            public object root;

            public object LoadDataTemplate()
            {
                // Each load returns a new label, whose RegisterErrorText binding resolves against
                // the popup's inherited binding context.
                var errorLabel = new Label
                {
                    Style = (Style)Resource("ErrorStyle"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                errorLabel.SetBinding(Label.TextProperty, "RegisterErrorText");
                return errorLabel;
            }
        }
    }
}
