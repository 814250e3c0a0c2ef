namespace BraleTo.SharePoint.BlogRoll.Common
{
	/// <summary>
	/// Sorting order type
	/// </summary>
	public enum SortOrder
    {
		/// <summary>
		/// Indicate unspecified sorting order.
		/// </summary>
		Unspecified = -1,
        /// <summary>
        /// Ascending sort sequence
        /// </summary>
        Ascending = 0,
        /// <summary>
        /// Descending sort sequence
        /// </summary>
		Descending = 1
    }
}
