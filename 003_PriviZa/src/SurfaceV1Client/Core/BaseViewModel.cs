using System;
using System.ComponentModel;

namespace PriviZa.SurfaceV1Client.Core
{
	/// <summary>
	/// Default Base Class
	/// </summary>
	public abstract class BaseViewModel : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged

		/// <summary>
		/// Notify that properties have changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This method is meant to be overridden
		/// </summary>
		/// <param name="e"></param>
		protected internal virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// With no subscribers the event is null, and raising it would throw.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Event triggered when data is changed
		/// </summary>
		/// <param name="p_sPropertyName"></param>
		protected internal void OnPropertyChanged(String p_sPropertyName)
		{
			// Goes through the virtual overload, so a subclass override also governs announcements
			// made by property name.
			OnPropertyChanged(new PropertyChangedEventArgs(p_sPropertyName));
		}

		#endregion //INotifyPropertyChanged
	}
}
