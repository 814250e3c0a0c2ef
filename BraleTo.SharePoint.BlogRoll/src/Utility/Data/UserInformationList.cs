using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Permissions;
using BraleTo.SharePoint.BlogRoll.Common;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Administration;

namespace BraleTo.SharePoint.BlogRoll.Data
{
    /// <summary>
    /// Get the User information from the farm's UserInformationList
    /// </summary>
    static class UserInformationList
    {
        /// <summary>
        /// Gets the user info.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="userTitle">The user title.</param>
        /// <returns>Dictionary Object contains the user information. Returnsnull if userTitle is null or empty.</returns>
        public static Dictionary<string, string> GetUserInfo(SPWeb web, string userTitle)
        {
            //return null if userTitle is empty
            if (string.IsNullOrEmpty(userTitle))
            {
                // Null is returned both for an empty title and when no user matches, so callers
                // must handle null.
                return null;
            }

            // SiteUserInfoList is the user information list of the web's site collection.
            SPList list = web.SiteUserInfoList;
            SPListItemCollection items = null;

            SPQuery query = new SPQuery();
            query.Query = GetQueryForUserInfo(userTitle);
            items = list.GetItems(query);

            Dictionary<string, string> userInfoDic = null;
            //if there's data.
            if (items != null && items.Count > 0)
            {
                //create Dictionary
                userInfoDic = new Dictionary<string, string>();

                // Titles are matched exactly; when several users share a title, only the first
                // item returned is used.
                SPListItem item = items[0];

                //put ID
                string val = item[Constants.UserInfoListColumnID] == null ? string.Empty : item[Constants.UserInfoListColumnID].ToString();
                // ID and Picture are always present, as empty strings when unset. EMail and
                // SipAddress may be null.
                userInfoDic.Add(Constants.UserInfoListColumnID, val);
                
                //put the first picture
                val = item[Constants.UserInfoListColumnPicture] == null ? string.Empty : item[Constants.UserInfoListColumnPicture].ToString();
                // The Picture value holds a url and a description separated by a comma. For
                // example, "img.jpg, My photo" keeps "img.jpg". A url that itself contains a comma
                // is cut at the comma.
                string[] pictureArray = string.IsNullOrEmpty(val) ? null : val.Split(Constants.DelimiterUserInfoListColumnPicture.ToCharArray());
                if (pictureArray != null && pictureArray.Length > 0)
                {
                    userInfoDic.Add(Constants.UserInfoListColumnPicture, pictureArray[0]);
                }
                else
                {
                    userInfoDic.Add(Constants.UserInfoListColumnPicture, string.Empty);
                }
                
                //put Email
                val = item[Constants.UserInfoListColumnEMail] as string;
                // "as string" gives null when the value is missing or not a string.
                userInfoDic.Add(Constants.UserInfoListColumnEMail, val);
                
                //put SipAddress
                val = item[Constants.UserInfoListColumnSipAddress] as string;
                userInfoDic.Add(Constants.UserInfoListColumnSipAddress, val);
            }

            return userInfoDic;
        }
        
		/// <summary>
        /// Gets the query for the UserInformationList.
		/// </summary>
        /// <param name="userTitle">The user's Title.</param>
        /// <returns>A CAML query</returns>
        private static string GetQueryForUserInfo(string userTitle)
		{
			StringBuilder queryString = new StringBuilder();
            // The title is escaped so that characters such as &, < and quotes cannot break the
            // CAML XML.
            queryString.Append("<Where><Eq><FieldRef Name='Title' /><Value Type='Text'>").Append(System.Security.SecurityElement.Escape(userTitle)).Append("</Value></Eq></Where>");
            return queryString.ToString();
		}
    }
}
