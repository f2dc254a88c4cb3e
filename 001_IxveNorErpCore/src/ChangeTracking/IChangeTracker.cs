namespace IxveNor.Erp.Core.ChangeTracking
{
	/// <summary>
	/// TableEntityDataTransferObject calls GetOldOrDefaultValue only after IsPropertyChanged
	/// returned true, passing null as the default, so for an unchanged property the old value is
	/// never read.
	/// </summary>
	public interface IChangeTracker : IChangeTrackerBase
	{
		/// <summary>
		/// Indicates whether notifications are enabled or wether <see cref="StopNotifications"/> is called
		/// and no notifications will be fired yet.
		/// </summary>
		bool IsNotificationEnabled { get; }

		/// <summary>
		/// Disables notifications. <see cref="ChangeTrackerChange"/>s will still be cached,
		/// so calling <see cref="StartNotifications"/> will fire a notification 
		/// containing all <see cref="ChangeTrackerChange"/>s that occurred since the last
		/// notification.
		/// </summary>
		void StopNotifications();

		/// <summary>
		/// Enables notifications and can optionally make a flush to fire a notification
		/// containing all cached <see cref="ChangeTrackerChange"/>s.
		/// </summary>
		/// <param name="flushCachedNotification">On true, a notification will be fired that contains all
		/// cached <see cref="ChangeTrackerChange"/>s.</param>
		void StartNotifications(bool flushCachedNotification = false);

		/// <summary>
		/// Get the "old" or default value especially when the value was saved to the change tracker before.
		/// </summary>
		T GetOldOrDefaultValue<T>(string propertyName, T defaultValue = default);

		/// <summary>
		/// Check if the data property has a change
		/// </summary>
		/// <param name="propertyName">Name of the data property to be checked</param>
		/// <returns>"True" when the property value has changed. otherwise "False"</returns>
		bool IsPropertyChanged(string propertyName);
	}
}
