/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizStartPage : ContentPage
    {
        public QuizStartPage()
        {
            // Builds the controls from the XAML; named elements are not set before this runs.
            InitializeComponent();
        }
    }
}
