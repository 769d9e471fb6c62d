/*
 * Builds a tournament scheduling form in code: start and end date and time selectors, plus rules
 * and information text boxes, all bound by path name to whatever object becomes this view's
 * BindingContext. Each date or time appears as a tappable label inside a floating-hint field, and
 * tapping it runs a bound command. Separate dialog pickers, whose open state is bound to other
 * properties, write the chosen value back two-way. The helpers share styling taken from
 * application resources and hints looked up through the translation extension, so those resources
 * must exist before the control is constructed.
 */
using AlsaNex.Common.Language;
using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.UserControls.TournamentDuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TournamentInfoUserControl : ContentView
    {
        public TournamentInfoUserControl()
        {
            // Builds the layout in code.
            InitializeComponent();
        }

        /// <summary>
        /// Children are added in display order: start dialog pickers, the start date and time row,
        /// end pickers, an empty StackLayout, the end row pulled up by a negative top margin, then
        /// the rules and information fields, both shown or hidden by the same ShowInputField value.
        /// </summary>
        private void InitializeComponent()
        {
            var mainLayout = new StackLayout();

            mainLayout.Children.Add(CreateDatePicker("SelectedStartDate", "ShowStartDateDialog"));
            mainLayout.Children.Add(CreateTimePicker("SelectedStartTime", "ShowStartTimeDialog", false));

            var startLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            startLayout.Children.Add(CreateSelectionField("StartDate", "SelectedStartDateText", "ShowStartDateCommand"));
            var startTimeField = CreateSelectionField("StartTime", "SelectedStartTimeText", "ShowStartTimeCommand");
            startTimeField.Margin = new Thickness(20, 0, 0, 0);
            startLayout.Children.Add(startTimeField);
            mainLayout.Children.Add(startLayout);

            mainLayout.Children.Add(CreateDatePicker("SelectedEndDate", "ShowEndDateDialog"));
            mainLayout.Children.Add(CreateTimePicker("SelectedEndTime", "ShowEndTimeDialog", true));

            mainLayout.Children.Add(new StackLayout());

            var endLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, -20, 0, 0)
            };
            endLayout.Children.Add(CreateSelectionField("EndDate", "SelectedEndDateText", "ShowEndDateCommand"));
            var endTimeField = CreateSelectionField("EndTime", "SelectedEndTimeText", "ShowEndTimeCommand");
            endTimeField.Margin = new Thickness(20, 0, 0, 0);
            ((Label)endTimeField.InputView).Margin = new Thickness(0, 0, 0, 60);
            endLayout.Children.Add(endTimeField);
            mainLayout.Children.Add(endLayout);

            var rulesEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = true,
                MaxLength = 4000,
                Style = GetResource<Style>("TextBoxStyleV2")
            };
            rulesEditor.SetBinding(VisualElement.HeightRequestProperty, "HeightRulesBox");
            rulesEditor.SetBinding(Editor.TextProperty, "TournamentRules");

            var rulesField = new SfTextInputLayout
            {
                IsHintAlwaysFloated = true,
                FocusedColor = GetResource<Color>("AccentColorGreen"),
                ContainerType = ContainerType.Filled,
                Hint = Translate("Rules"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                InputView = rulesEditor
            };
            rulesField.SetBinding(VisualElement.IsVisibleProperty, "ShowInputField");
            mainLayout.Children.Add(rulesField);

            var informationEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = true,
                MaxLength = 4000,
                Style = GetResource<Style>("TextBoxStyleV2"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            informationEditor.SetBinding(VisualElement.HeightRequestProperty, "HeightInformationBox");
            informationEditor.SetBinding(Editor.TextProperty, "TournamentInformation");

            var informationField = new SfTextInputLayout
            {
                IsHintAlwaysFloated = true,
                FocusedColor = GetResource<Color>("AccentColorGreen"),
                ContainerType = ContainerType.Filled,
                Hint = Translate("TournamentInformation"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputView = informationEditor
            };
            informationField.SetBinding(VisualElement.IsVisibleProperty, "ShowInputField");
            mainLayout.Children.Add(informationField);

            Content = mainLayout;
        }

        private static SfDatePicker CreateDatePicker(string datePath, string isOpenPath)
        {
            var picker = new SfDatePicker
            {
                PickerMode = PickerMode.Dialog,
                ShowHeader = false,
                Format = DateFormat.M_d_yyyy,
                HeaderTextColor = GetResource<Color>("BelverexBlack"),
                OKButtonTextColor = GetResource<Color>("BelverexBlack"),
                CancelButtonTextColor = GetResource<Color>("BelverexBlack"),
                UnselectedItemTextColor = GetResource<Color>("BelverexBlack"),
                ColumnHeaderBackgroundColor = GetResource<Color>("AccentColorGreen"),
                SelectedItemTextColor = GetResource<Color>("BelverexBlack"),
                ShowFooter = true,
                DayHeaderText = "",
                MonthHeaderText = "",
                YearHeaderText = ""
            };
            // TwoWay lets a selection made in the dialog update the bound property, while IsOpen
            // uses the binding's default mode.
            picker.SetBinding(SfDatePicker.DateProperty, new Binding(datePath, BindingMode.TwoWay));
            picker.SetBinding(SfDatePicker.IsOpenProperty, isOpenPath);
            return picker;
        }

        private static SfTimePicker CreateTimePicker(string timePath, string isOpenPath, bool hideColumnHeader)
        {
            var picker = new SfTimePicker
            {
                PickerMode = PickerMode.Dialog,
                Format = TimeFormat.h_mm_tt,
                ShowHeader = false,
                HeaderTextColor = GetResource<Color>("BelverexBlack"),
                OKButtonTextColor = GetResource<Color>("BelverexBlack"),
                CancelButtonTextColor = GetResource<Color>("BelverexBlack"),
                UnselectedItemTextColor = GetResource<Color>("BelverexBlack"),
                ColumnHeaderBackgroundColor = GetResource<Color>("AccentColorGreen"),
                SelectedItemTextColor = GetResource<Color>("BelverexBlack"),
                ShowFooter = true,
                HourHeaderText = "",
                MinutesHeaderText = ""
            };
            // Only the end-time picker passes true, so only it hides the column header; the
            // start-time picker keeps the library default.
            if (hideColumnHeader)
            {
                picker.ShowColumnHeader = false;
            }
            picker.SetBinding(SfTimePicker.TimeProperty, new Binding(timePath, BindingMode.TwoWay));
            picker.SetBinding(SfTimePicker.IsOpenProperty, isOpenPath);
            return picker;
        }

        private static SfTextInputLayout CreateSelectionField(string hintKey, string textPath, string commandPath)
        {
            var label = new Label
            {
                WidthRequest = 200,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("LabelStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            label.SetBinding(VisualElement.HeightRequestProperty, "ControlHeight");
            label.SetBinding(Label.TextProperty, textPath);

            // The tap runs whatever command the BindingContext exposes at commandPath, while the
            // label's text comes from textPath, a property separate from the picker's bound value.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tapGesture);

            return new SfTextInputLayout
            {
                FocusedColor = GetResource<Color>("AccentColorGreen"),
                IsHintAlwaysFloated = true,
                ContainerType = ContainerType.Filled,
                Hint = Translate(hintKey),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                InputView = label
            };
        }

        private static T GetResource<T>(string key)
        {
            // A key missing from the application resources throws, and a value of another type
            // fails the cast.
            return (T)Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // Calls the markup extension directly rather than from XAML, passing no service
            // provider, and casts its result to a string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
