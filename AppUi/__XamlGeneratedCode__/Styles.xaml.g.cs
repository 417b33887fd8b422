#pragma warning disable
namespace __XamlGeneratedCode__
{
	[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Resources\\Styles\\Styles.xaml")]
	[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	public partial class __Type24670F4A05C5F150 : global::Microsoft.Maui.Controls.ResourceDictionary
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		public __Type24670F4A05C5F150()
		{
			this.InitializeComponent();
		}
	}
}
