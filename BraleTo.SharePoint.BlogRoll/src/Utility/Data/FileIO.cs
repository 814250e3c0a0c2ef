using System;
using System.IO;
using System.Security.Permissions;
using System.Web;
using BraleTo.SharePoint.BlogRoll.Common;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;

namespace BraleTo.SharePoint.BlogRoll.Data
{
	/// <summary>
	/// File system operations
	/// </summary>
	class FileIO
	{
		/// <summary>
		/// Determines if a path points to a file
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns>True if the filePath specifies a valid file on the file system</returns>
		private static bool IsFile(string filePath)
		{
			// Any exception here, such as MapPath rejecting a full http url, counts as "not a
			// file", so the caller falls back to the SharePoint object model.
			try
			{
				bool isFile = File.Exists(filePath);
				if (HttpContext.Current != null)
				{
					isFile = isFile || File.Exists(HttpContext.Current.Server.MapPath(filePath));
				}

				return isFile;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the content of a file specified by the path
		/// </summary>
		/// <param name="filePathOrUrl">Absolute or relative path to a file</param>
		/// <returns>Content of a file</returns>
		[SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
		[SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
		public static string ReadFileContent(string filePathOrUrl)
		{
			// The checks run in order: http(s) url, then "/" site-relative, then "_layouts/"
			// physical path, else relative to the current web. For example, "x.xslt" becomes the
			// web url + "/x.xslt".
			string fileContent = string.Empty;            
			// Determine the url to the file
			string fileUrl = string.Empty;

			//If it's an absolute path or a http scheme (http:// or https://), just use it
			if (filePathOrUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
				|| filePathOrUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				fileUrl = filePathOrUrl;
			}
				// if this is a SiteRelative Url
			else if (filePathOrUrl.StartsWith("/", StringComparison.Ordinal))
			{
				// The site-relative and web-relative branches both need SPContext.Current, so they
				// only work inside a SharePoint request.
				fileUrl = SPContext.Current.Site.Url + filePathOrUrl;
			}
				//If it's a layouts file, treat it as an absolute physical path
			else if (filePathOrUrl.StartsWith("_layouts/", StringComparison.OrdinalIgnoreCase))
			{
				// use the physical layouts folder to form the path to the file
				int relativePathLength = "_layouts/".Length;
				// "_layouts/" with nothing after it names no file.
				if (filePathOrUrl.Length > relativePathLength)
				{
					var filePath = filePathOrUrl.Substring(relativePathLength);
					filePath = filePath.Replace('/', '\\');
					// Example: "_layouts/A/B.xslt" becomes the layouts folder + "\A\B.xslt".
					fileUrl = Utilities.GetLayoutsPath() + '\\' + filePath;
				}
				else
				{
					throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));
				}
			}
			else
			{
				fileUrl = SPContext.Current.Web.Url + '/' + filePathOrUrl;
			}

			// see if the fileUrl is a physical file path
			if (IsFile(fileUrl))
			{
				// A direct physical path is preferred; otherwise the mapped virtual path is used.
				// IsFile returned true for one of the two.
				string path = File.Exists(fileUrl) ? fileUrl : HttpContext.Current == null ? string.Empty : HttpContext.Current.Server.MapPath(fileUrl);

				if (string.IsNullOrEmpty(path))
				{
					throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));
				}
				
				using (StreamReader queryReader = new StreamReader(path))
				{
					if (queryReader != null)
					{
						fileContent = queryReader.ReadToEnd();
					}
					else
					{
						throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));
					}
				}
			}
			else
			{
				// use the url to open the file via the object model to support file
				// system address as well as LA path address as input.
				try
				{
					// The site and web are opened from the full url and disposed by the using
					// blocks.
					using (SPSite site = new SPSite(fileUrl))
					{
						using (SPWeb web = site.OpenWeb())
						{
							// use spfile obj model to support any path (e.g. LA) that can be supported by the OM
							SPFile file = web.GetFile(fileUrl);

							if(file.Exists)
							{
								// query and XSLT file will never be large 
								using (Stream fileStream = file.OpenBinaryStream())
								{
									// use a using statement here to ensure the stream is closed if we fail mid-way
									using (StreamReader queryReader = new StreamReader(fileStream))
									{
										if (queryReader != null)
										{
											fileContent = queryReader.ReadToEnd();
										}
										else
										{
											throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));
										}
									}
								}
							}
							else
							{
								throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));
							}
						}
					}
				}
				catch
				{
					// Every failure in this branch, a missing file included, is rethrown as the
					// same localized FileNotFoundException, and the original exception is not
					// kept.
					throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));
				}
			}

			return fileContent;
		}
	}
}
