namespace Velrotra.Smart.WinForms.Properties
{
	/// <summary>
	/// Ресурсы программы (Resources.resx)
	/// </summary>
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Velrotra.Smart.WinForms.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Drawing.Icon smart
		{
			get { return (System.Drawing.Icon)ResourceManager.GetObject("smart"); }
		}
	}
}
