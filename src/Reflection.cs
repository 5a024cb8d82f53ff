using System;
using System.Reflection;

namespace NETCommon
{
	/// <summary>
	/// The Reflection class.
	/// </summary>
	public class Reflection
	{
		private object instance;
		private Type type;

		/// <summary>
		/// Initializes a new instance of the <see cref="Reflection"/> class.
		/// </summary>
		/// <param name="instance">The instance.</param>
		public Reflection(object instance)
		{
			this.instance = instance;
			// A null instance throws here, because GetType is called on it.
			this.type = instance.GetType();
		}

		/// <summary>
		/// Gets or sets the <see cref="Reflection"/> with the specified name.
		/// </summary>
		/// <value></value>
		public object this[string name]
		{
			get
			{
				// Property names match without regard to case and may refer to non-public
				// properties.
				return type.InvokeMember(name, BindingFlags.IgnoreCase | BindingFlags.GetProperty |
												BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
												null, instance, new object[0]);
			}
			set
			{
				type.InvokeMember(name, BindingFlags.IgnoreCase | BindingFlags.SetProperty |
												BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
												null, instance, new object[] { value });
			}
		}

		/// <summary>
		/// Calls the method.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="pars">The pars.</param>
		/// <returns></returns>
		public object CallMethod(string method, params object[] pars)
		{
			// Unlike the indexer, only public methods are found and case must match exactly.
			return type.InvokeMember(method, BindingFlags.InvokeMethod | 
											 BindingFlags.Instance | BindingFlags.Public, 
											 null, instance, pars);
		}
	}
}
