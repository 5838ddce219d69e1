/*
 * Wraps a ResourceManager so that Dispose and Release both free every resource it has cached,
 * through ReleaseAllResources.
 */
using System.Globalization;
using System.Resources;

namespace EVBERO.Utilities
{
	public class ResxUtil : IDisposable
	{
		CultureInfo _Culture;
		private ResourceManager _ResxManager;

		private static Type _GetTypeByName(string typeQualifiedName)
		{
			return Type.GetType(typeQualifiedName);
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.Release();
		}

		public void Release()
		{
			_ResxManager.ReleaseAllResources();
		}

		#endregion
	}
}
