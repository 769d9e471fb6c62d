using AlsaNex.Common.Language;
using AlsaNex.ViewModule.TournamentVM;
using Syncfusion.SfImageEditor.XForms;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserDetailView : ContentPage
	{
        public UserDetailView()
        {
            InitializeComponent();

            var toplistViewLayout = Application.Current.Resources["TableLayout"];
            if (toplistViewLayout is DataTemplate)
            {
                listviewTopResult.ItemTemplate = (DataTemplate)toplistViewLayout;
            }
            else
            {
                listviewTopResult.ItemTemplate = (DataTemplate)toplistViewLayout;
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            imagePopop.Show();
        }

        private Xamarin.Forms.View CreateImagePopupContent()
        {
            var grid = new Grid { BackgroundColor = Color.Black };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // The Auto row fits the close button, and the star row gives the image the rest of the
            // height.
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
            // The binding path is resolved against the popup's binding context.
            imageEditor.SetBinding(SfImageEditor.SourceProperty, "SelectedImageUrl");
            var toolbarSettings = new ToolbarSettings();
            // Hiding the toolbar leaves the editor as a viewer with zoom and one-finger panning.
            toolbarSettings.SetValue(ToolbarSettings.IsVisibleProperty, false);
            imageEditor.SetValue(SfImageEditor.ToolbarSettingsProperty, toolbarSettings);
            grid.Children.Add(imageEditor);

            object buttonStyle;
            // A style on the page takes precedence, with the application-wide style as the
            // fallback.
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

        protected override void OnAppearing()
        {
            // The list no longer inherits the page's BindingContext; its rows come only from the
            // ItemsSource set below.
            listviewTopResult.BindingContext = null;
            var list = BindingContext as TournamentPlayerViewModule;
            var  newList = new List<TournamentPlayerFeildModule>();
            var finalList = new List<TournamentPlayerFeildModule>();
            

            foreach (var item in list.FinalResult)
			{
                // Entries without a User are left out because grouping reads User.Id.
                if (item != null && item.User != null)
				{
                    newList.Add(item);
				}
			}


            // GroupBy keeps groups in the order each User.Id first appears, so "first five" means
            // the first five distinct anglers in FinalResult order.
            var finalGroup = newList.GroupBy(_ => _.User.Id)
                                  .Select(grp => grp.ToList())
                                  .ToList();


            int count = 0;
            foreach (var item in finalGroup)
			{
                if (count < 5)
				{
                    // A group is never empty, so this is the angler's entry that appears last in
                    // FinalResult. With seven anglers, only five entries reach the list.
                    finalList.Add(item.LastOrDefault());
				}
                // The counter grows for every group, so groups after the fifth are walked but
                // nothing more is added.
                count += 1;
			}

            listviewTopResult.ItemsSource = finalList;

            base.OnAppearing();
        }
    }
}
