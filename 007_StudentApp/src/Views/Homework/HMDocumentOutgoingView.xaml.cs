/*
 * Defines a ViewCell whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HMDocumentOutgoingView : ViewCell
    {
        public HMDocumentOutgoingView()
        {
            // Builds the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
