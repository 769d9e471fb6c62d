/*
 * Builds, in code, a form for editing an existing catch, and binds every control to an
 * EditCatchViewModel made from the photo view model, catch id and personal-log flag. On its first
 * appearance the page loads the fish type and tournament lists and then the catch, and Save runs
 * the view model's UpdateCatchCommand. View model flags decide which pickers, weight fields and
 * progress bar are visible, and EnableInput switches the entries, pickers and save button
 * together. Static helpers build the styled input layouts and entries and read app resources and
 * translated text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.XForms.ProgressBar;
using Syncfusion.XForms.TextInputLayout;
using AlsaNex.Common;
using AlsaNex.Common.CustomControls;
using AlsaNex.Common.Language;
using AlsaNex.UserControls.Photo;
using AlsaNex.ViewModel;

namespace AlsaNex.View
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditCatchView : ContentPage
	{
		/// <summary>
		/// Set only by the three-argument constructor; the parameterless one leaves it null and
		/// sets no BindingContext.
		/// </summary>
		private readonly EditCatchViewModel _viewModel;
		/// <summary>
		/// Stays true until the first OnAppearing, so later appearances of the page do not reload
		/// the catch.
		/// </summary>
		private bool _firstLoad = true;
		private Entry TextboxWeight;
		private Entry TextboxLbs;
		private Entry TextboxOz;
		private Entry TextboxLength;
		private Entry TextboxBait;
		private Entry TextboxNote;
		private Grid GridReg;
		private ScrollView ScrollViewRegEdit;

		public EditCatchView ()
		{
			InitializeComponent ();
		}

		public EditCatchView (AddPhotoControlViewModel addPhotoViewModel, int catchId, bool isLoadedFromPersonalLog)
		{
			InitializeComponent ();
			// The bindings were created in InitializeComponent with no source; assigning
			// BindingContext afterwards is what makes them resolve against this view model.
			_viewModel = new EditCatchViewModel (addPhotoViewModel, catchId, isLoadedFromPersonalLog);
			BindingContext = _viewModel;
		}

		protected override async void OnAppearing ()
		{
			// Loads on the first appearance only: the lists first, then the catch, which selects its
			// own species in them.
			if (_firstLoad)
			{
				// Cleared before the first await, so an OnAppearing that runs while the loads are
				// still pending does not start a second load.
				_firstLoad = false;
				await _viewModel.PopulateTouramentsAndFishtypes ();
				await _viewModel.LoadExistingCatch ();
			}

			base.OnAppearing ();
		}

		private void InitializeComponent ()
		{
			// The key must exist in the application resources, or the dictionary lookup throws
			// before the page is built.
			BackgroundColor = GetResource<Color> ("ListviewBackgroundColor");
			Padding = new Thickness (10);
			Icon = "Pen.png";

			var headerLabel = new Label
			{
				Margin = new Thickness (10, 10, 0, 0),
				FontSize = 35,
				Text = Translate ("EditYourCatch"),
				Style = GetResource<Style> ("LabelStyle")
			};

			var errorLabel = new Label
			{
				Style = GetResource<Style> ("ErrorStyle"),
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			errorLabel.SetBinding (Label.TextProperty, "RegisterErrorText");
			errorLabel.SetBinding (VisualElement.IsVisibleProperty, "ErrorTextVisible");

			var fishtypePicker = new Picker
			{
				Style = GetResource<Style> ("PickerStyleNoBackground"),
				ItemDisplayBinding = new Binding ("Name"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
			// The picker and its layout are both hidden unless the catch was opened from the
			// personal log.
			fishtypePicker.SetBinding (VisualElement.IsVisibleProperty, "IsLoadedFromPersonalLog");
			fishtypePicker.SetBinding (Picker.SelectedItemProperty, "SelectedFishtype", BindingMode.TwoWay);
			// The items source is bound as well as the selection, so the lists filled by
			// PopulateTouramentsAndFishtypes appear here; LoadExistingCatch runs after it so
			// SelectedFishtype can match an item already in the list.
			fishtypePicker.SetBinding (Picker.ItemsSourceProperty, "AvailableFishtypes", BindingMode.TwoWay);
			fishtypePicker.SetBinding (VisualElement.IsEnabledProperty, "EnableInput");

			var fishtypeLayout = CreateInputLayout ();
			fishtypeLayout.IsHintAlwaysFloated = true;
			fishtypeLayout.Hint = Translate ("CreateChooseFishtyp");
			fishtypeLayout.SetBinding (VisualElement.IsVisibleProperty, "IsLoadedFromPersonalLog");
			fishtypeLayout.SetBinding (SfTextInputLayout.IsEnabledProperty, "EnableInput");
			fishtypeLayout.InputView = fishtypePicker;

			var tournamentPicker = new Picker
			{
				Style = GetResource<Style> ("PickerStyleNoBackground"),
				ItemDisplayBinding = new Binding ("Name"),
				HeightRequest = 40,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
			tournamentPicker.SetBinding (VisualElement.IsVisibleProperty, "IsLoadedFromPersonalLog");
			tournamentPicker.SetBinding (Picker.SelectedItemProperty, "SelectedTournament", BindingMode.TwoWay);
			tournamentPicker.SetBinding (Picker.ItemsSourceProperty, "AvailableTournaments", BindingMode.TwoWay);
			tournamentPicker.SetBinding (VisualElement.IsEnabledProperty, "EnableInput");

			var tournamentLayout = CreateInputLayout ();
			tournamentLayout.IsHintAlwaysFloated = true;
			tournamentLayout.Hint = Translate ("ConnectWithChallenge");
			tournamentLayout.SetBinding (VisualElement.IsVisibleProperty, "IsLoadedFromPersonalLog");
			tournamentLayout.SetBinding (SfTextInputLayout.IsEnabledProperty, "EnableInput");
			tournamentLayout.InputView = tournamentPicker;

			// The numeric keyboard only limits what can be typed; the text is still a string bound
			// to Weight and checked by the view model, which reports problems through WeightError.
			TextboxWeight = CreateEntry ("Weight");
			TextboxWeight.TabIndex = 3;
			TextboxWeight.Keyboard = Keyboard.Numeric;
			TextboxWeight.SetBinding (Entry.PlaceholderProperty, "WeightTextGram");

			var weightLayout = CreateInputLayout ();
			weightLayout.SetBinding (SfTextInputLayout.HintProperty, "WeightTextGram");
			// The single metric field is shown by ShowSIWeight, while the imperial pair below is
			// shown only when ShowImperialWeight on the stack and ShowInputField on each layout
			// are both true.
			weightLayout.SetBinding (VisualElement.IsVisibleProperty, "ShowSIWeight");
			// All three weight layouts bind the same WeightError and HasWeightError, so one weight
			// error appears under every weight field that is visible.
			weightLayout.SetBinding (SfTextInputLayout.ErrorTextProperty, "WeightError");
			weightLayout.SetBinding (SfTextInputLayout.HasErrorProperty, "HasWeightError");
			weightLayout.InputView = TextboxWeight;

			TextboxLbs = CreateEntry ("WeightLbs");
			TextboxLbs.TabIndex = 3;
			TextboxLbs.Keyboard = Keyboard.Numeric;
			TextboxLbs.SetBinding (Entry.PlaceholderProperty, "WeightTextLbs");

			var lbsLayout = CreateInputLayout ();
			lbsLayout.SetBinding (SfTextInputLayout.HintProperty, "WeightTextLbs");
			lbsLayout.SetBinding (VisualElement.IsVisibleProperty, "ShowInputField");
			lbsLayout.SetBinding (SfTextInputLayout.ErrorTextProperty, "WeightError");
			lbsLayout.SetBinding (SfTextInputLayout.HasErrorProperty, "HasWeightError");
			lbsLayout.InputView = TextboxLbs;

			TextboxOz = CreateEntry ("WeightOz");
			TextboxOz.TabIndex = 3;
			TextboxOz.Keyboard = Keyboard.Numeric;
			TextboxOz.SetBinding (Entry.PlaceholderProperty, "WeightTextOz");

			var ozLayout = CreateInputLayout ();
			ozLayout.SetBinding (SfTextInputLayout.HintProperty, "WeightTextOz");
			ozLayout.SetBinding (VisualElement.IsVisibleProperty, "ShowInputField");
			ozLayout.SetBinding (SfTextInputLayout.ErrorTextProperty, "WeightError");
			ozLayout.SetBinding (SfTextInputLayout.HasErrorProperty, "HasWeightError");
			ozLayout.InputView = TextboxOz;

			var imperialWeightStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { lbsLayout, ozLayout }
			};
			// Hiding this stack hides the pounds and ounces layouts together, whatever their own
			// IsVisible bindings say.
			imperialWeightStack.SetBinding (VisualElement.IsVisibleProperty, "ShowImperialWeight");

			TextboxLength = CreateEntry ("Length");
			TextboxLength.Keyboard = Keyboard.Numeric;

			var lengthLayout = CreateInputLayout ();
			lengthLayout.SetBinding (SfTextInputLayout.HintProperty, "LengthText");
			lengthLayout.SetBinding (SfTextInputLayout.ErrorTextProperty, "LengthError");
			lengthLayout.SetBinding (SfTextInputLayout.HasErrorProperty, "HasLengthError");
			lengthLayout.InputView = TextboxLength;

			TextboxBait = CreateEntry ("Bait");

			var baitLayout = CreateInputLayout ();
			baitLayout.Hint = Translate ("RegEnterBait");
			baitLayout.InputView = TextboxBait;

			TextboxNote = CreateEntry ("Note");

			var noteLayout = CreateInputLayout ();
			noteLayout.Hint = Translate ("RegEnterNote");
			noteLayout.InputView = TextboxNote;

			var addPhotoControl = new AddPhotoControl ();
			// The photo control gets its own binding context from the page view model's
			// AddPhotoViewModel property, so its bindings resolve against that object and not
			// against EditCatchViewModel.
			addPhotoControl.SetBinding (BindableObject.BindingContextProperty, "AddPhotoViewModel");

			var inputStack = new StackLayout
			{
				Children =
				{
					errorLabel,
					fishtypeLayout,
					tournamentLayout,
					weightLayout,
					imperialWeightStack,
					lengthLayout,
					baitLayout,
					noteLayout,
					addPhotoControl
				}
			};

			var catchFrame = new CustomFrame
			{
				HasShadow = false,
				Margin = new Thickness (10),
				Content = inputStack
			};
			catchFrame.SetValue (CustomFrame.CornerRadiusProperty, 15d);
			// When ShowInputField is false, the whole frame is hidden, including the error label
			// and all inputs, and only the header, progress bar and Save button remain.
			catchFrame.SetBinding (VisualElement.IsVisibleProperty, "ShowInputField");

			var topStack = new StackLayout
			{
				Children = { headerLabel, catchFrame }
			};

			// The bar is indeterminate, so it only signals activity, and ShowIndicator binds both
			// its visibility and its enabled state.
			var progressBar = new SfLinearProgressBar
			{
				AnimationDuration = 50,
				IsIndeterminate = true,
				ProgressColor = GetResource<Color> ("AccentColorGreen"),
				IndeterminateEasingEffect = IndeterminateEasingEffects.Cubic
			};
			progressBar.SetBinding (VisualElement.IsEnabledProperty, "ShowIndicator");
			progressBar.SetBinding (VisualElement.IsVisibleProperty, "ShowIndicator");

			var saveButton = new Button
			{
				Style = GetResource<Style> ("MainButtonStyle"),
				Margin = new Thickness (0, 5, 0, 0),
				Text = Translate ("Save"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
			// Save has no click handler; all of the saving happens in the bound command.
			saveButton.SetBinding (Button.CommandProperty, "UpdateCatchCommand");
			saveButton.SetBinding (VisualElement.IsEnabledProperty, "EnableInput");

			var bottomStack = new StackLayout
			{
				Padding = new Thickness (5, 0, 5, 0),
				Margin = new Thickness (0, 0, 0, 20),
				Children = { progressBar, saveButton }
			};
			// The button area goes in row 1, the star-sized row, while topStack takes the default
			// row 0, which is sized to its content.
			Grid.SetRow (bottomStack, 1);

			GridReg = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};
			GridReg.Children.Add (topStack);
			GridReg.Children.Add (bottomStack);

			ScrollViewRegEdit = new ScrollView
			{
				Content = GridReg
			};

			// The grid sits inside a ScrollView, so the form can be scrolled when the keyboard or
			// a small screen leaves too little height.
			Content = ScrollViewRegEdit;
		}

		/// <summary>
		/// Each call returns a new layout with the shared focus colour and filled style; the caller
		/// sets its hint or hint binding and its InputView.
		/// </summary>
		private static SfTextInputLayout CreateInputLayout ()
		{
			return new SfTextInputLayout
			{
				FocusedColor = GetResource<Color> ("AccentColorGreen"),
				ContainerType = ContainerType.Filled,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
		}

		/// <summary>
		/// Binds the entry text to the given view model property path and disables the entry
		/// whenever EnableInput is false.
		/// </summary>
		private static Entry CreateEntry (string textPath)
		{
			var entry = new Entry
			{
				Style = GetResource<Style> ("TextBoxStyleV2"),
				HorizontalOptions = LayoutOptions.Fill
			};
			entry.SetBinding (Entry.TextProperty, textPath);
			entry.SetBinding (VisualElement.IsEnabledProperty, "EnableInput");
			return entry;
		}

		private static string Translate (string key)
		{
			// Reads the translation for the key straight from TranslateExtension with no service
			// provider, because these strings are built in code and not in XAML.
			return (string)new TranslateExtension { Text = key }.ProvideValue (null);
		}

		private static T GetResource<T> (string key)
		{
			// Application.Current must already be set and the stored value must be of type T, or
			// the cast throws.
			return (T)Application.Current.Resources[key];
		}
	}
}
