#pragma warning disable 1591

namespace DordeVik {
	
	
	/// <summary>
	///  A collection of ALL resources of the app.
	/// </summary>
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {
		
		public Resource() {
		}
	}
}
#pragma warning restore 1591
