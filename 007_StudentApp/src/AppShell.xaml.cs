/*
 * Defines the app's Shell, whose constructor builds its UI from the paired XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using System.CodeDom.Compiler;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace StudentApp;

public partial class AppShell : Shell
{
	public AppShell()
	{
		// Elements named in the XAML are null until this call runs.
		InitializeComponent();
	}
}
