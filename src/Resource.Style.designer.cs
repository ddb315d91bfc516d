#pragma warning disable 1591

using Android.Runtime;


namespace TelbeLia
{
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
