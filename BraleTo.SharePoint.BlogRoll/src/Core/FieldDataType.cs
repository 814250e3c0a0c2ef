namespace BraleTo.SharePoint.BlogRoll
{
	/// <summary>
	/// FieldDataType
	/// ManagedPropertyTypes from enum ManagedDataType
	/// </summary>
	public enum FieldDataType
	{
		/// <summary>
		/// Indicate None
		/// </summary>
		None = 0,
		/// <summary>
		/// Indicate Text
		/// </summary>
		Text = 1,
		/// <summary>
		/// Indicate Number
		/// </summary>
		Number = 2,
		/// <summary>
		/// Indicate Date
		/// </summary>
		Date = 3
	}
}
