/*
 * Defines a ViewCell whose whole layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace StudentApp.Views.Homework
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HMDocumentIncomingView : ViewCell
	{
		public HMDocumentIncomingView ()
		{
			// Builds the controls declared in the XAML.
			InitializeComponent();
        }
        
    }
}
