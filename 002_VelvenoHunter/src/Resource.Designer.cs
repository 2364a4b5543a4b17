[assembly: global::System.Runtime.CompilerServices.InternalsVisibleToAttribute("Java.Interop.TypeGenerator")]
#pragma warning disable 1591

namespace Velveno.Hunter {
	
	
	// <summary>
	// Helper classes that expose any resources in the the Resources directory.
	// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
#pragma warning restore 1591
