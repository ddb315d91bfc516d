#pragma warning disable 1591

using Android.Runtime;


namespace TelbeLia
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.2.8.165")]
	public partial class Resource
	{
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
					}
			
			private Style()
			{
			}
		}
	}
}
