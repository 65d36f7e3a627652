using System;
using System.Linq;
using System.Reflection;

namespace RENBEMEX.OMS.Common
{
	/// <summary>
	/// Reports the state of an object through the UI channel.
	/// </summary>
	public class ObjectRuntimeTracker
	{
		/// <summary>
		/// Sends the object's type, then each of its fields with its current value, a line each.
		/// </summary>
		public void Inspect(object obj)
		{
			Type type = obj.GetType();
			UIChannel.Instance.Send(new UIChannelEventArgs(type.FullName));
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object value = field.GetValue(obj);
				Array array = value as Array;
				if (array != null)
				{
					value = "{" + string.Join(", ", array.Cast<object>()) + "}";
				}
				UIChannel.Instance.Send(new UIChannelEventArgs(field.Name + " = " + value));
			}
		}
	}
}
