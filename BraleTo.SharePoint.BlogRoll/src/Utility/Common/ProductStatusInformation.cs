using System;
using System.Globalization;
using System.Security.Permissions;
using BraleTo.SharePoint.BlogRoll.Common;
using BraleTo.SharePoint.Diagnostics;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace BraleTo.SharePoint.BlogRoll.Common
{
	/// <summary>
	/// This class represents the status information that will be stored in the farm.
	/// </summary>
	[Serializable]
	public class ProductStatusInformation
	{
		/// <summary>
		/// Fields are joined with "$". The error message is last, so a "$" inside it is restored by
		/// rejoining the trailing parts.
		/// </summary>
		private const string DELIMITER = "$";

		/// <summary>
		/// Number of serialized fields
		/// </summary>
		private const int FIELDCOUNT = 4;

		/// <summary>
		/// Error message if IsError is true
		/// </summary>
		private string _errorMessage;

		/// <summary>
		/// Indicates whether there was an error while trying to verify the license
		/// </summary>
		private bool _isError;
		
		/// <summary>
		/// The time the license has been last verified
		/// </summary>
		private DateTime _verifiedTime;
		
		/// <summary>
		/// The time that the license was last verified online
		/// </summary>
		private DateTime _licenseLastVerifiedTime;

		/// <summary>
		/// Leaves IsError false, both times at DateTime.MinValue and ErrorMessage null.
		/// </summary>
		public ProductStatusInformation()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ProductStatusInformation class with the given field values.
		/// </summary>
		/// <param name="FieldValues">The serialized field values to use.</param>
		[SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
		[SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
		public ProductStatusInformation(string FieldValues)
		{
			// Null, empty, or fewer than FIELDCOUNT parts leave every field at its default and
			// raise no error.
			if (!string.IsNullOrEmpty(FieldValues))
			{
				string[] valueArray = FieldValues.Split(DELIMITER.ToCharArray());

				// Verify that the string contained the right amount of information
				if (valueArray.Length >= FIELDCOUNT)
				{
					// Each parse failure is traced and then thrown as an ArgumentException with no
					// message, so the trace is the only record of which field failed.
					if (!Boolean.TryParse(valueArray[0], out _isError))
					{
						TraceProvider.RegisterTraceProvider();
						TraceProvider.WriteTrace(TraceSeverity.High, "Could not convert isError.", GetType());
						TraceProvider.UnregisterTraceProvider();
						throw new ArgumentException();
					}

					// Parsing uses the invariant culture to match ToString, which writes dates in
					// invariant format; the string form drops fractions of a second.
					if (!DateTime.TryParse(valueArray[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out _verifiedTime))
					{
						TraceProvider.RegisterTraceProvider();
						TraceProvider.WriteTrace(TraceSeverity.High, "Could not convert verified time.", GetType());
						TraceProvider.UnregisterTraceProvider();
						throw new ArgumentException();
					}

					if (!DateTime.TryParse(valueArray[2], CultureInfo.InvariantCulture, DateTimeStyles.None, out _licenseLastVerifiedTime))
					{
						TraceProvider.RegisterTraceProvider();
						TraceProvider.WriteTrace(TraceSeverity.High, "Could not convert last license verified time.", GetType());
						TraceProvider.UnregisterTraceProvider();
						throw new ArgumentException();
					}

					// Example: message "a$b" serializes to "False$t1$t2$a$b". That gives parts 3
					// and 4, which are rejoined as "a$b".
					for (int index = 3; index < valueArray.Length; index++)
					{
						if (index > 3)
						{
							_errorMessage += DELIMITER;
						}
						_errorMessage += valueArray[index];
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the error message
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			set
			{
				_errorMessage = value;
			}
		}

		/// <summary>
		/// Gets or sets the time that it was last verified
		/// </summary>
		public DateTime VerifiedTime
		{
			get
			{
				return _verifiedTime;
			}
			set
			{
				_verifiedTime = value;
			}
		}

		/// <summary>
		/// Gets or sets whether there was an error while verifying the product
		/// </summary>
		public bool IsError
		{
			get
			{
				return _isError;
			}
			set
			{
				_isError = value;
			}
		}

		/// <summary>
		/// Gets or sets the time the license was last verified online
		/// </summary>
		public DateTime LicenseLastVerifiedTime
		{
			get
			{
				return _licenseLastVerifiedTime;
			}
			set
			{
				_licenseLastVerifiedTime = value;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// Returns a string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(_isError.ToString(CultureInfo.InvariantCulture)).Append(DELIMITER);
			sb.Append(_verifiedTime.ToString(CultureInfo.InvariantCulture)).Append(DELIMITER);
			sb.Append(_licenseLastVerifiedTime.ToString(CultureInfo.InvariantCulture)).Append(DELIMITER);
			// A null message is written as nothing, so after a round trip ErrorMessage comes back
			// as "" rather than null.
			sb.Append(_errorMessage);
			return sb.ToString();
		}
	}
}
