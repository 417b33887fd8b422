namespace GarnoNo
{
	/// <summary>
	/// This class derives from the _Microsoft.Android.Resource.Designer.Resource class.
	/// The _Microsoft.Android.Resource.Designer.Resource class contains the automatically generated
	/// code for each resource in the current project. If there is Android Resource Directory, any layout files
	/// or other Android resources inside of it, then this file is where the constants to access them will be stored.
	/// </summary>
	public class Resource : _Microsoft.Android.Resource.Designer.Resource
	{
	}
}
