using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace AlsaNex.View.Tournament
{
	public partial class UserDetailView : ContentPage
	{
		/// <summary>
		/// Builds one photo cell; the image source and the tap parameter are both bound, so the
		/// view needs an item with ImageUrl and FishImageInfo as its binding context.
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
			// The tap handler reads the tapped photo's info from CommandParameter, so binding it
			// here is what tells the handler which photo to open.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, "FishImageInfo");
			fishImage.GestureRecognizers.Add(tapGestureRecognizer);

			StackLayout layout = new StackLayout();
			layout.Children.Add(fishImage);
			return layout;
		}
	}
}
