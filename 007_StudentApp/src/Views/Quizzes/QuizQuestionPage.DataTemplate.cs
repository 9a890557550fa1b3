/*
 * Builds the list-cell template for quiz answer choices: a horizontal row holding a 16-unit
 * checkbox image and a description label, with the icon, text and row background bound to
 * properties of the item each cell displays.
 */
using Xamarin.Forms;

namespace StudentApp.Views.Quizzes
{
    public partial class QuizQuestionPage : ContentPage
    {

        public DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs for each created cell, so every cell gets its own image,
            // label and layout instead of sharing view instances.
            return new DataTemplate(() =>
            {
                var checkBoxImage = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 16,
                    WidthRequest = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(16, 0, 9, 0)
                };
                // Bindings use property-name paths, so each item must expose CheckBoxIcon,
                // ChoiceDescriptionDisplay and PreviewColor.
                checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxIcon");

                var descriptionLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    TextColor = Color.FromHex("#3a3a3a"),
                    Margin = new Thickness(0, 0, 16, 0)
                };
                descriptionLabel.SetBinding(Label.TextProperty, "ChoiceDescriptionDisplay");

                var choiceLayout = new StackLayout
                {
                    Margin = 0,
                    Padding = 0,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children =
                    {
                        checkBoxImage,
                        descriptionLabel
                    }
                };
                // BackgroundColorProperty is the inherited VisualElement property, bound on the
                // stack so the whole row takes the item's PreviewColor.
                choiceLayout.SetBinding(BackgroundColorProperty, "PreviewColor");

                return new ViewCell
                {
                    Height = 40,
                    View = choiceLayout
                };
            });
        }

    }
}
