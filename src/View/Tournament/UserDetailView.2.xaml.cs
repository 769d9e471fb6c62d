using FFImageLoading.Forms;
using AlsaNex.Common;
using AlsaNex.Common.Language;
using AlsaNex.Common.Style;
using AlsaNex.Common.Tournament;
using AlsaNex.Common.Translations;
using AlsaNex.Common.Utils;
using AlsaNex.Services.Dependency;
using AlsaNex.ViewModel.Tournament;
using Syncfusion.XForms.PopupLayout;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetailView : ContentPage
    {
        private SfPopupLayout imagePopop;
        /// <summary>
        /// Its cells bind against each list item, not the page's view model, so the StandingItem
        /// and FontSize paths must exist on every item in TopFishlist.
        /// </summary>
        private ListView listviewTopResult;

        public UserDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This replaces the XAML-generated initializer, so the whole page is built here in code
        /// and the constructor must keep calling it. Every style and color key read from
        /// Application.Current.Resources must exist, or the lookup throws while the page is being
        /// built.
        /// </summary>
        private void InitializeComponent()
        {
            SetBinding(TitleProperty, nameof(UserDetailViewModel.Title));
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
            popupView.ContentTemplate = new DataTemplate(() =>
            {
                CachedImage image = new CachedImage();
                image.Source = ImageSource;
                image.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation { });
                image.Aspect = Aspect.AspectFill;
                image.CacheDuration = TimeSpan.FromDays(30);
                image.HorizontalOptions = LayoutOptions.Center;
                image.HeightRequest = PopUpImageHeight;
                image.WidthRequest = PopUpImageWidth;

                return image;
            });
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
            .Bind(CachedImage.SourceProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.ImageUrl)}")
            );

            displayview.Children.Add(new Label
            {
                Style = (Style)Application.Current.Resources["LabelStyleGray"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 18
            }.Column(1).Row(1)
            .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.Nickname)}"));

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
                    }.Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.DescriptionWithoutFishType)}"),
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyleRed"],
                        FontSize = 20,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                    .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.ScoreBehindDescription)}")
                    }
                }.Column(1).Row(3));
            var item = new Frame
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
                        item,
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

                    grid.Children.Add(_boxViewTopItemview(), 0, 0);
                    grid.Children.Add(_imageTopItemview(), 0, 1);
                    grid.Children.Add(_labelTopItemNickname(), 1, 1);
                    grid.Children.Add(_stackLayout1(), 1, 2);
                    grid.Children.Add(_stackLayout2(), 1, 3);

                    return new ViewCell
                    {
                        View = new ContentView
                        {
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
        /// The item template passes column 0 and row 0 again when it adds this view, and those
        /// values overwrite the ones set here. The RowSpan of 4 and ColumnSpan of 2 survive, so the
        /// white box covers the image and text rows.
        /// </summary>
        private BoxView _boxViewTopItemview()
        {
            return new BoxView
            {
                Color = Color.White,
                CornerRadius = new CornerRadius(5)
            }.Row(0).Column(0).RowSpan(4).ColumnSpan(2);
        }
        /// <summary>
        /// The circle crop and 30-day cache match the card image, but here the image uses
        /// AspectFit, so non-square pictures are not cropped.
        /// </summary>
        private CachedImage _imageTopItemview()
        {
            return new CachedImage
            {
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,

                Aspect = Aspect.AspectFit,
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
            }.Column(0).Row(1).RowSpan(4)
            .Bind(CachedImage.SourceProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.ImageUrl)}");
        }

        private Label _labelTopItemNickname()
        {
            return new Label
            {
                Style = (Style)Application.Current.Resources["LabelStyleHeadline"],
                HorizontalOptions = LayoutOptions.EndAndExpand,
            }.Column(1).Row(1)
                            .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.Nickname)}")
                            .Bind(Label.FontSizeProperty, nameof(UserDetailViewModel.FontSizeTitle));
        }

        /// <summary>
        /// The column and row set here must match what the item template passes to Children.Add,
        /// because Children.Add replaces them.
        /// </summary>
        private StackLayout _stackLayout1()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children = {
                    new Label {
                        Style = (Style)Application.Current.Resources["LabelStyle"],

                        HorizontalOptions = LayoutOptions.EndAndExpand,
                    }.Column(1)
                        .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.DescriptionWithoutFishType)}")
                        .Bind(Label.FontSizeProperty, nameof(UserDetailViewModel.FontSize20)),    // Größen des Textes
                }
            }.Column(1).Row(2);
        }

        /// <summary>
        /// This layout puts the behind-the-leader text and its remark side by side in row 3.
        /// FontSize20 is resolved from the list item.
        /// </summary>
        private StackLayout _stackLayout2()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyleBlack"],
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                    }.Column(1)
                        .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.ScoreBehindDescription)}")
                        .Bind(Label.FontSizeProperty, nameof(UserDetailViewModel.FontSize20)), // Grösse der Gramm und Inch
                    new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelStyleRed"],
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                    }.Column(1)
                        .Bind(Label.TextProperty, $"{nameof(UserDetailViewModel.StandingItem)}.{nameof(NavigationParams.StandingItem.BehindFirstView)}")
                        .Bind(Label.FontSizeProperty, nameof(UserDetailViewModel.FontSize20)) // Grösse der Bemerkung
                }
            }.Column(1).Row(3);
        }
    }
}
