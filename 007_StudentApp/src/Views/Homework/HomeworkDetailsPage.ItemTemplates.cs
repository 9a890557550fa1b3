/*
 * Builds the list-cell templates for the homework details page. Each factory returns a
 * DataTemplate whose lambda creates a new set of views for every cell. Those views bind by
 * property path to the item that becomes the cell's BindingContext. The resource and file
 * templates build the same icon-and-name row, while the link and URL templates show a single blue
 * label.
 */
using Xamarin.Forms;
using StudentApp.Models;
using StudentApp.Views;

namespace StudentApp.Views.Homework
{
    public partial class HomeworkDetailsPage : ContentPage
    {
        private static DataTemplate CreateResourceItemTemplate()
        {
            // The lambda runs once per created cell, so views are never shared between rows, and
            // binding paths resolve against whichever item that cell is displaying.
            return new DataTemplate(() =>
            {
                var icon = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                // Items must expose an Icon property usable as an image source, or the 20 by 20
                // slot stays empty.
                icon.SetBinding(Image.SourceProperty, "Icon");

                // FillAndExpand lets the name take all width left after the fixed-width icon.
                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    TextColor = Color.Blue
                };
                nameLabel.SetBinding(Label.TextProperty, "ResourceFileName");

                // Zero margin and padding keep the 20-high icon and label centred inside the
                // 40-high cell without extra spacing.
                var row = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Orientation = StackOrientation.Horizontal
                };
                row.Children.Add(icon);
                row.Children.Add(nameLabel);

                return new ViewCell
                {
                    Height = 40,
                    View = row
                };
            });
        }

        /// <summary>
        /// Suits items that are plain strings, since the label binds to the item itself rather than
        /// to a property.
        /// </summary>
        private static DataTemplate CreateLinkItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var linkLabel = new Label
                {
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 14,
                    TextColor = Color.Blue
                };
                // The "." path binds to the whole BindingContext, so a string item such as a link
                // appears as-is.
                linkLabel.SetBinding(Label.TextProperty, ".");

                return new ViewCell
                {
                    View = linkLabel
                };
            });
        }

        /// <summary>
        /// Produces the same layout and binding paths as the resource template, so file items need
        /// Icon and ResourceFileName properties.
        /// </summary>
        private static DataTemplate CreateFileItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var icon = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                icon.SetBinding(Image.SourceProperty, "Icon");

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 14,
                    TextColor = Color.Blue
                };
                nameLabel.SetBinding(Label.TextProperty, "ResourceFileName");

                var row = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Orientation = StackOrientation.Horizontal
                };
                row.Children.Add(icon);
                row.Children.Add(nameLabel);

                return new ViewCell
                {
                    Height = 40,
                    View = row
                };
            });
        }

        private static DataTemplate CreateResourceUrlItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Height comes from the grid's HeightRequest here, not from a ViewCell Height as
                // in the icon rows.
                var grid = new Grid
                {
                    HeightRequest = 40
                };

                var urlLabel = new Label
                {
                    TextColor = Color.Blue,
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center
                };
                // No column definitions are declared, so column 0 is the grid's only column.
                Grid.SetColumn(urlLabel, 0);
                urlLabel.SetBinding(Label.TextProperty, "ResourceURL");
                grid.Children.Add(urlLabel);

                return new ViewCell
                {
                    View = grid
                };
            });
        }
    }
}
