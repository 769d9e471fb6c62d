/*
 * Builds a user-detail page in code from a view model that drives it through bindings: a summary
 * card, a pull-to-refresh list of top catches with swipeable image carousels, and a popup for
 * viewing a single image. OnAppearing waits for the view model to load before tracking the view.
 * Tapping a carousel image hands that image's tuple to OnTapGestureRecognizerTapped. It stores the
 * URL and orientation on the view model and opens the popup, whose image editor binds to
 * SelectedImageUrl. The popup's close button hides it again.
 */
using System;
using AlsaNex.Common.Analytics;
using AlsaNex.Common.Language;
using AlsaNex.Localization;
using AlsaNex.ViewModel.Tournament;
using FFImageLoading.Forms;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetailView : ContentPage
    {
        private readonly UserDetailViewModel _userDetailViewModel;
        /// <summary>
        /// Built in InitializeComponent, so it exists before any tap or close handler touches it;
        /// its IsVisible is bound to ShowImagePopup.
        /// </summary>
        private SfPopupLayout imagePopop;
        /// <summary>
        /// Its cells bind against each LatestItem in TopFishlist, not the page's view model.
        /// </summary>
        private ListView listviewTopResult;

        public UserDetailView()
        {
            InitializeComponent();
        }

        public UserDetailView(UserDetailViewModel userDetailViewModel)
        {
            _userDetailViewModel = userDetailViewModel;
            InitializeComponent();
            // Set after the controls are built; binding paths such as Title and TopFishlist
            // resolve only once this context is assigned.
            BindingContext = _userDetailViewModel;
        }

        protected override async void OnAppearing()
        {
            // Loading is awaited before tracking, and base.OnAppearing runs only after both
            // finish.
            await _userDetailViewModel.OnAppearingAsync();
            await GoogleAnalyticsHelper.Track(GoogleAnalyticsHelper.ViewTypeUserDetail);


            base.OnAppearing();
        }
 
        public void OnTapGestureRecognizerTapped(object sender, System.EventArgs args)
        {
            if (args is Xamarin.Forms.TappedEventArgs e)
            {
                var imageParameter = e.Parameter;
                // A null parameter clears the selection and resets it to landscape without opening
                // the popup.
                if (imageParameter == null)
                {
                    _userDetailViewModel.SelectedImageUrl = string.Empty;
                    _userDetailViewModel.SelectedImageIsLandscape = true;
                    return;
                }

                // Landscape when the third item is smaller than the second, e.g. (url, 800, 600)
                // gives true. A null in either lifted comparison gives false.
                var param = imageParameter as Tuple<string, int?, int?>;
                _userDetailViewModel.SelectedImageIsLandscape = param.Item3 < param.Item2;
                _userDetailViewModel.SelectedImageUrl = param.Item1;
                // URL is assigned before Show so the editor's binding already holds the new source
                // when the popup appears.
                imagePopop.Show();
            }
        }

        void OnPopupImageTapped(object sender, System.EventArgs e)
        {
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }

        void Button_Clicked(object sender, System.EventArgs e)
        {
            imagePopop.IsOpen = false;
            imagePopop.IsVisible = false;
        }

        /// <summary>
        /// Page content is a StackLayout holding the popup layout, then the list. The summary card
        /// and both headlines sit in the list header, so they scroll with the catches. The footer's
        /// empty-state label and image follow DisplayEmptyResult. IsRefreshing follows IsBusy
        /// one-way while SelectedItem syncs two-way with SelectedCatch.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, nameof(UserDetailViewModel.Title));
            BackgroundColor = (Color)Application.Current.Resources["ListviewBackgroundColor"];
            Padding = new Thickness(10);

            var stackLayout = new StackLayout { Spacing = 0 };

            imagePopop = new SfPopupLayout();
            imagePopop.Bind(IsVisibleProperty, nameof(UserDetailViewModel.ShowImagePopup));
            var popupView = new PopupView();
            popupView.AnimationMode = AnimationMode.Fade;
            popupView.ShowFooter = false;
            popupView.Bind(HeightRequestProperty, nameof(UserDetailViewModel.PopUpImageHeight));
            popupView.Bind(WidthRequestProperty, nameof(UserDetailViewModel.PopUpImageWidth));
            popupView.ShowHeader = false;
            popupView.PopupStyle = new PopupStyle();
            popupView.PopupStyle.HeaderFontAttribute = FontAttributes.Bold;
            popupView.PopupStyle.HeaderFontFamily = (string)Application.Current.Resources["FontRobotoRegular"];
            popupView.PopupStyle.HeaderFontSize = 18;
            popupView.PopupStyle.SetValue(PopupStyle.BorderColorProperty, Color.Black);
            popupView.PopupStyle.CornerRadius = 0;
            popupView.PopupStyle.HeaderTextAlignment = TextAlignment.Center;
            popupView.PopupStyle.HeaderTextColor = (Color)Application.Current.Resources["AccentColorGreen"];
            popupView.ContentTemplate = new DataTemplate(CreateImagePopupContent);
            imagePopop.PopupView = popupView;
            stackLayout.Children.Add(imagePopop);

            var displayview = new Grid
            {
                Padding = new Thickness(5, 5, 5, 10),

                RowDefinitions = {
                     new RowDefinition{ Height = new GridLength(5)},
                     new RowDefinition{ Height = GridLength.Auto },
                     new RowDefinition{ Height = GridLength.Auto },
                     new RowDefinition{ Height = GridLength.Auto },
                     new RowDefinition{ Height = GridLength.Auto },
                     new RowDefinition{ Height = new GridLength(5)},
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(10) },
                },
            };

            displayview.Children.Add(

                    new BoxView
                    {
                        Color = Color.White,
                        CornerRadius = new CornerRadius(5)
                    }
                    .Row(0).Column(0).RowSpan(4).ColumnSpan(2)
                );
            displayview.Children.Add(new CachedImage
            {
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,

                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true,
                HeightRequest = 110,
                WidthRequest = 110,
                RetryCount = 3,
                RetryDelay = 250,
                CacheDuration = TimeSpan.FromDays(30),
                Transformations =
                    {
                        new FFImageLoading.Transformations.CircleTransformation { },
                    },
            }
            .Column(0).Row(1).RowSpan(4)
            .Bind(CachedImage.SourceProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(Model.StandingItem.ImageUrl)}")
            );

            displayview.Children.Add(new Label
            {
                Style = (Style)Application.Current.Resources["LabelStyleGray"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18
            }.Column(1).Row(1)
            .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(Model.StandingItem.Nickname)}"));

            displayview.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children =
                {
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyleBlack"],
                        FontSize = 26
                    }.Bind(Label.TextProperty, nameof(UserDetailViewModel.Placing)),
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyle"],
                        FontSize = 26,
                        VerticalTextAlignment = TextAlignment.Center
                    }.Bind(Label.TextProperty, nameof(UserDetailViewModel.NumberOfParticipants))
                    }
                }.Column(1).Row(2));

            displayview.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyleBlack"],
                        FontSize = 20
                    }.Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(Model.StandingItem.DescriptionWithoutFishType)}"),
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyleRed"],
                        FontSize = 20,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(Model.StandingItem.ScoreBehindDescription)}")
                    }
                }.Column(1).Row(3));
            var summaryFrame = new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 7,
                Padding = new Thickness(0, 10, 0, 10),
                Margin = new Thickness(5),
                HasShadow = false,
                Content = displayview,
            };

            listviewTopResult = new ListView()
            {
                BackgroundColor = (Color)Application.Current.Resources["ListviewBackgroundColor"],

                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                Header = new StackLayout
                {
                    Children = {
                        new Label
                        {
                            Style = (Style)Application.Current.Resources["LabelStyleHeadline"],
                            Margin = new Thickness(5,10,0,0),
                        }.Bind(Label.TextProperty, nameof(UserDetailViewModel.HeadlineResult)),
                        summaryFrame,
                        new Label
                        {
                            Style = (Style)Application.Current.Resources["LabelStyleHeadline"],
                            Margin = new Thickness(5,20,0,10),
                        }.Bind(Label.TextProperty, nameof(UserDetailViewModel.HeadlineTopCatches)),
                    },
                },

                ItemTemplate = new DataTemplate(() =>
                {
                    var grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = {
                            new RowDefinition{ Height = GridLength.Auto },
                            new RowDefinition{ Height = GridLength.Auto },
                        },
                        ColumnDefinitions = {
                            new ColumnDefinition { Width = GridLength.Auto},
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        },
                    };

                    grid.Children.Add(new Label
                    {
                        FontSize = 16,
                        Margin = new Thickness(10, 10, 0, 10),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Style = (Style)Application.Current.Resources["LabelStyle"]
                    }.Column(0).Row(0).Bind(Label.TextProperty, nameof(Model.LatestItem.Title)));
                    grid.Children.Add(new Label
                    {
                        FontSize = 16,
                        Margin = new Thickness(0, 10, 10, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Style = (Style)Application.Current.Resources["LabelStyleGray"]
                    }.Column(1).Row(0).Bind(Label.TextProperty, nameof(Model.LatestItem.RegDate)));

                    var indicatorView = new IndicatorView
                    {
                        IndicatorColor = (Color)Application.Current.Resources["MultipleImageIndicatorColor"],
                        SelectedIndicatorColor = (Color)Application.Current.Resources["MultipleImageIndicatorSelectedColor"],
                        HorizontalOptions = LayoutOptions.Center
                    };
                    var carouselView = new CarouselView
                    {
                        IndicatorView = indicatorView,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                        ItemTemplate = new DataTemplate(CreateFishImageItem)
                    }
                    .Bind(CarouselView.IsSwipeEnabledProperty, nameof(Model.LatestItem.HasMultipleItems))
                    .Bind(ItemsView.ItemsSourceProperty, nameof(Model.LatestItem.ImageCollection))
                    .Bind(HeightRequestProperty, nameof(Model.LatestItem.ImageCollectionHeight))
                    .Bind(IsVisibleProperty, nameof(Model.LatestItem.ImageCollectionVisible));
                    grid.Children.Add(new StackLayout { Children = { carouselView, indicatorView } }
                        .Column(0).Row(1).ColumnSpan(2));

                    return new ViewCell
                    {
                        View = new Frame
                        {
                            BackgroundColor = Color.White,
                            CornerRadius = 7,
                            HasShadow = false,
                            Margin = new Thickness(5),
                            Padding = new Thickness(0, 10, 0, 10),
                            Content = grid,
                        }
                    };
                }),
                Footer = new StackLayout
                {
                    Margin = new Thickness(0, 40, 0, 0),
                    Children =
                    {
                        new Label
                        {
                            Style = (Style)Application.Current.Resources["LabelStyleBold"],
                            FontSize = 18,
                            Text = AppResources.NoRegisteredCatch,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center
                        },

                        new Image{
                            Source = (ImageSource)new Common.CustomControls.ImageResourceExtension
                            {
                                Source = "AlsaNex.Graphics.island.png"
                            }.ProvideValue(null),
                            Margin = new Thickness(0,0,0,5),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 200,
                            WidthRequest = 200,
                            Aspect = Aspect.AspectFit
                        },
                    }
                }.Bind(IsVisibleProperty, nameof(UserDetailViewModel.DisplayEmptyResult))
            };
            listviewTopResult.Bind(ListView.ItemsSourceProperty, nameof(UserDetailViewModel.TopFishlist))
                .Bind(ListView.IsRefreshingProperty, nameof(UserDetailViewModel.IsBusy), mode: BindingMode.OneWay)
                .Bind(ListView.RefreshCommandProperty, nameof(UserDetailViewModel.RefreshCommand))
                .Bind(ListView.SelectedItemProperty, nameof(UserDetailViewModel.SelectedCatch), mode: BindingMode.TwoWay);

            stackLayout.Children.Add(listviewTopResult);
            Content = stackLayout;
        }

        /// <summary>
        /// Template factory for the popup: a black grid with a zoomable, single-finger-pannable
        /// image editor (toolbar hidden) in the star row and a close button in the auto row.
        /// </summary>
        private Xamarin.Forms.View CreateImagePopupContent()
        {
            var grid = new Grid { BackgroundColor = Color.Black };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var imageEditor = new SfImageEditor
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(imageEditor, 0);
            imageEditor.SetValue(SfImageEditor.EnableZoomingProperty, true);
            imageEditor.SetValue(SfImageEditor.PanningModeProperty, PanningMode.SingleFinger);
            imageEditor.SetBinding(SfImageEditor.SourceProperty, "SelectedImageUrl");
            var toolbarSettings = new ToolbarSettings();
            toolbarSettings.SetValue(ToolbarSettings.IsVisibleProperty, false);
            imageEditor.SetValue(SfImageEditor.ToolbarSettingsProperty, toolbarSettings);
            grid.Children.Add(imageEditor);

            object buttonStyle;
            // Looks in the page's resources first and falls back to the application's; the indexer
            // throws if the key is in neither.
            if (!Resources.TryGetValue("MainButtonStyle", out buttonStyle))
            {
                buttonStyle = Application.Current.Resources["MainButtonStyle"];
            }

            var closeButton = new Button
            {
                Style = (Style)buttonStyle,
                Margin = new Thickness(20, 0, 20, 40),
                Text = (string)new TranslateExtension { Text = "Close" }.ProvideValue(null)
            };
            Grid.SetRow(closeButton, 1);
            closeButton.Clicked += Button_Clicked;
            grid.Children.Add(closeButton);

            return grid;
        }

        /// <summary>
        /// Template for one carousel entry, whose binding context is an element of
        /// LatestItem.ImageCollection, so ImageUrl and FishImageInfo resolve against that element.
        /// </summary>
        private Xamarin.Forms.View CreateFishImageItem()
        {
            CachedImage fishImage = new CachedImage
            {
                Margin = new Thickness(0.0, 10.0, 0.0, 0.0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CacheDuration = TimeSpan.FromDays(30),
                RetryCount = 3,
                RetryDelay = 250,
                Aspect = Aspect.AspectFill,
                DownsampleToViewSize = true
            };
            fishImage.SetBinding(CachedImage.SourceProperty, "ImageUrl");

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;
            // The bound value arrives as TappedEventArgs.Parameter in
            // OnTapGestureRecognizerTapped.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, "FishImageInfo");
            fishImage.GestureRecognizers.Add(tapGestureRecognizer);

            StackLayout layout = new StackLayout();
            layout.Children.Add(fishImage);
            return layout;
        }
    }
}
