/*
 * Code-behind for a list cell whose layout comes from XAML markup.
 */
using Xamarin.Forms;

namespace StudentApp.Views.Homework {
    public partial class HMHyperlinkIncomingMessageView : ViewCell {
        public HMHyperlinkIncomingMessageView() {
            // Builds the cell's controls from that XAML.
            InitializeComponent();
        }
    }
}
