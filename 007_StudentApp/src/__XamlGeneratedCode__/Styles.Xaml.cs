using Microsoft.Maui.Controls;
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Internals;


namespace __XamlGeneratedCode__
{
	[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Resources\\Styles\\Styles.xaml")]
	public partial class __TypeDD9A46E28008FA5D : global::Microsoft.Maui.Controls.ResourceDictionary
	{
		[GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		public __TypeDD9A46E28008FA5D() => InitializeComponent();
	}
}
