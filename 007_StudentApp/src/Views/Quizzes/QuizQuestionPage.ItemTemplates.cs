/*
 * Static factories that build the rows for the quiz question page's lists: resource files, links
 * and answer choices. Each one returns a 40-unit-high ViewCell holding a horizontal stack of an
 * icon and a label. The cells get their content by binding to named properties of whatever item
 * becomes their binding context. Those names are plain strings, so renaming a property on the item
 * type is not caught by the compiler.
 */
using Xamarin.Forms;

namespace StudentApp.Views.Quizzes
{
    public partial class QuizQuestionPage : ContentPage
    {
        #region Item Templates
        /// <summary>
        /// Dark grey text shared by the labels in all three cells so that the rows look alike.
        /// </summary>
        private static readonly Color CellTextColor = Color.FromRgb(58, 58, 58);

        /// <summary>
        /// Row for an attached resource file: the icon comes from the item's Icon property and the
        /// label shows its file name.
        /// </summary>
        private static ViewCell CreateResourceCell()
        {
            // AspectFill fills the 16 by 19 box and may crop the bound image instead of letting it
            // stretch.
            var icon = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 19,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 9, 0)
            };
            icon.SetBinding(Image.SourceProperty, "Icon");

            var fileNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                TextColor = CellTextColor,
                Margin = new Thickness(0, 0, 16, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            fileNameLabel.SetBinding(Label.TextProperty, "ResourceFileName");

            // Spacing is zero, so the gaps come from the margins alone: 16 before the icon, 9
            // between icon and label, and 16 after the label.
            var stack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            stack.Children.Add(icon);
            stack.Children.Add(fileNameLabel);

            return new ViewCell { Height = 40, View = stack };
        }

        /// <summary>
        /// Row for a link: the icon is a fixed image and is not bound, so every link row shows the
        /// same picture, and only the URL text changes per item.
        /// </summary>
        private static ViewCell CreateLinkCell()
        {
            var icon = new Image
            {
                Source = "ic_link_quiz.png",
                Aspect = Aspect.AspectFill,
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 9, 0)
            };

            var urlLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                TextColor = CellTextColor,
                Margin = new Thickness(0, 0, 16, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            urlLabel.SetBinding(Label.TextProperty, "ResourceURL");

            var stack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            stack.Children.Add(icon);
            stack.Children.Add(urlLabel);

            return new ViewCell { Height = 40, View = stack };
        }

        /// <summary>
        /// Row for an answer choice, which binds the most properties of the three: row colour,
        /// radio image and description text.
        /// </summary>
        private static ViewCell CreateChoiceCell()
        {
            var stack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            // The colour is bound on the whole stack, not the label, so the full row width is
            // tinted.
            stack.SetBinding(VisualElement.BackgroundColorProperty, "PreviewColor");

            var radioIcon = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 16,
                WidthRequest = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 9, 0)
            };
            radioIcon.SetBinding(Image.SourceProperty, "RadioIcon");
            stack.Children.Add(radioIcon);

            // Unlike the other two cells, this label sets no LineBreakMode, so long descriptions
            // keep the Label default and wrap instead of being cut off.
            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                TextColor = CellTextColor,
                Margin = new Thickness(0, 0, 16, 0)
            };
            descriptionLabel.SetBinding(Label.TextProperty, "ChoiceDescriptionDisplay");
            stack.Children.Add(descriptionLabel);

            return new ViewCell { Height = 40, View = stack };
        }
        #endregion
    }
}
