/*
 * Dispose() calls Dispose(true) and suppresses finalization, while the finalizer calls
 * Dispose(false).
 */
using System;

namespace SelviZa.CycloneModel.Geometry.Exchange
{
	public abstract class CoeDisposable : IDisposable
	{
		protected abstract void Dispose(bool isDisposing);

		~CoeDisposable()
		{
			Dispose(false);
		}

		#region IDisposable Interface
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
