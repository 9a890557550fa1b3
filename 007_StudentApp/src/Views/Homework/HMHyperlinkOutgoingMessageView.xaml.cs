/*
 * Code-behind for a Xamarin.Forms list cell whose whole layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Homework
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HMHyperlinkOutgoingMessageView : ViewCell
	{
		public HMHyperlinkOutgoingMessageView()
		{
			// Builds the XAML-declared content; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
