using System;
using System.Threading;

namespace NETCommon
{
	/// <summary>
	/// The smart cache dependency class
	/// </summary>
	public class SmartCacheDependency
	{
		// The timeout
		private int timeout = 1000;

		/// <summary>
		/// Initializes a new instance of the <see cref="SmartCacheDependency"/> class.
		/// </summary>
		/// <param name="timeout">The timeout.</param>
		public SmartCacheDependency(int timeout)
		{
			this.timeout = timeout;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SmartCacheDependency"/> class.
		/// </summary>
		public SmartCacheDependency()
		{
		} 

		/// <summary>
		/// Gets or sets the timeout.
		/// </summary>
		/// <value>The timeout.</value>
		public int Timeout
		{
			get { return this.timeout; }
			set { this.timeout = value; }
		}

		private int last = 0;
		private object data = null;

		/// <summary>
		/// Gets the current data.
		/// </summary>
		/// <returns></returns>
		public object GetCurrentData()
		{
			// TickCount is in milliseconds since system start, and differences are taken in
			// wrapping int arithmetic.
			int current = Environment.TickCount;
			// Check the last time we got the data from the event
			if (last == 0 || (current - last > timeout))
			{ // The cache is expired
				last = current;
				// When no handler sets Data, or a handler throws, null is cached for a full
				// timeout.
				data = FireGetData();
			}
			return data;
		}
	
		/// <summary>
		/// Occurs when [get data].
		/// </summary>
		public event EventHandler<SmartCacheDependencyEventArgs> GetData;
		/// <summary>
		/// Raises the <see cref="E:GetData"/> event.
		/// </summary>
		/// <param name="e">The <see cref="NETCommon.SmartCacheDependencyEventArgs"/> instance containing the event data.</param>
		protected virtual void OnGetData(SmartCacheDependencyEventArgs e)
		{
			try
			{
				if (GetData != null) GetData(this, e);
			}
			catch
			{
			}
		}

		// Fire the get data event
		private object FireGetData()
		{
			SmartCacheDependencyEventArgs e = new SmartCacheDependencyEventArgs();
			OnGetData(e);
			// When several handlers are attached, the last one to set Data wins.
			return e.Data;
		}
	}

	/// <summary>
	/// The smart cache dependency event arguments class.
	/// </summary>
	public class SmartCacheDependencyEventArgs : EventArgs
	{
		private object data = null;

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		/// <value>The data.</value>
		public object Data
		{
			get { return data; }
			set { data = value; }
		}

	}
}
