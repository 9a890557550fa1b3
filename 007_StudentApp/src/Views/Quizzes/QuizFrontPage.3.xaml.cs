/*
 * Sets up part of the quiz front page: it loads the page's XAML layout, links the named controls
 * to fields, and supplies two row templates for list views. Each template builds a 40-unit-high
 * cell that pairs an icon with a single-line label. Resource rows bind both their icon and file
 * name, while link rows show a fixed icon beside the bound URL.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StudentApp.Models.Quizzes;
using StudentApp.Services;
using StudentApp.Views.NoInternetPopup;
using Rg.Plugins.Popup.Services;
using StudentApp.Views.Lessons;

namespace StudentApp.Views.Quizzes {
    public partial class QuizFrontPage : ContentPage {
		/// <summary>
		/// Loading must come first, because FindByName only finds elements once the XAML tree
		/// exists; otherwise the four fields would stay null.
		/// </summary>
		private void __InitComponentRuntime () {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (QuizFrontPage));
			backButton = this.FindByName<global::Xamarin.Forms.Image> ("backButton");
			titleLabel = this.FindByName<global::Xamarin.Forms.Label> ("titleLabel");
			ResourceListView = this.FindByName<global::Xamarin.Forms.ListView> ("ResourceListView");
			LinksListView = this.FindByName<global::Xamarin.Forms.ListView> ("LinksListView");
		}

		private DataTemplate CreateResourceItemTemplate () {
			// The factory runs for each cell the ListView creates, so rows never share image or
			// label instances.
			return new DataTemplate (() => {
				var icon = new Image {
					Aspect = Aspect.AspectFill,
					HeightRequest = 19,
					WidthRequest = 16,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center
				};
				// The source is read from the row item's Icon property, so each resource can show
				// its own image.
				icon.SetBinding (Image.SourceProperty, "Icon");

				// Tail truncation keeps long names to one line ending in an ellipsis, so the text
				// fits the fixed cell height.
				var nameLabel = new Label {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					FontSize = 12,
					TextColor = Color.FromRgb (58, 58, 58),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				nameLabel.SetBinding (Label.TextProperty, "ResourceFileName");

				var layout = new StackLayout {
					Margin = new Thickness (0),
					Padding = new Thickness (20, 0),
					Orientation = StackOrientation.Horizontal
				};
				layout.Children.Add (icon);
				layout.Children.Add (nameLabel);

				return new ViewCell {
					Height = 40,
					View = layout
				};
			});
		}

		private DataTemplate CreateLinkItemTemplate () {
			return new DataTemplate (() => {
				// Unlike resource rows, this icon is a fixed file, so only the URL text comes from
				// the item.
				var icon = new Image {
					Source = ImageSource.FromFile ("ic_link_quiz.png"),
					Aspect = Aspect.AspectFill,
					HeightRequest = 20,
					WidthRequest = 20,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center
				};

				var urlLabel = new Label {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					FontSize = 12,
					TextColor = Color.FromRgb (58, 58, 58),
					LineBreakMode = LineBreakMode.TailTruncation
				};
				urlLabel.SetBinding (Label.TextProperty, "ResourceURL");

				var layout = new StackLayout {
					Margin = new Thickness (0),
					Padding = new Thickness (20, 0),
					Orientation = StackOrientation.Horizontal
				};
				layout.Children.Add (icon);
				layout.Children.Add (urlLabel);

				// This height is used only when the ListView allows uneven rows; otherwise its
				// RowHeight applies.
				return new ViewCell {
					Height = 40,
					View = layout
				};
			});
		}
	}
}
