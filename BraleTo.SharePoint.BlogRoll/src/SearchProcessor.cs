/*
 * Runs a full-text search against each configured site URL and merges the rows into one XML
 * document, which an XSLT then sorts and trims before it is returned as a string. Search builds
 * the query text once through ComposeFullTextQuery, which leaves four numbered placeholders that
 * Search fills for each URL, putting a path filter into the slot after the WHERE conditions. The
 * two static helpers add content type and welcome-post conditions to the shared StringBuilder,
 * covering the base locale and each language pack of the farm solution. Each row becomes a result
 * element with one child per field, an optional ticks element for date sorting, and the author's
 * user information. Rows whose path was already seen are dropped across all URLs. Errors go to the
 * trace provider and are skipped per field, row or URL, so a partial document is still produced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

using Microsoft.Office.Server.Search.Query;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

using BraleTo.SharePoint.Diagnostics;
using BraleTo.SharePoint.BlogRoll.Data;
using BraleTo.SharePoint.BlogRoll.Common;

namespace BraleTo.SharePoint.BlogRoll
{

    /// <summary>
    /// This class is used to peroform seach on the blog.
    /// </summary>
    internal class SearchProcessor
    {

        /// <summary>
        /// Sets or gets the settings.
        /// </summary>
        internal Settings Settings { get; set; }

        /// <summary>
        /// Represents the scope based on which the search would occur.
        /// </summary>
        internal string Scope { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchProcessor"/> class.
        /// </summary>
        public SearchProcessor(Settings settings)
        {
            // Settings drive every part of the query and the output. When Settings is null, Search
            // returns an empty root element and ComposeFullTextQuery returns an empty string.
            Settings = settings;
            // The scope text is placed directly after FROM in the composed query, so any
            // replacement value must be valid in that position.
            Scope = "scope()";
        }

        /// <summary>
        /// Call this function to return the search results.
        /// </summary>
        /// <returns></returns>
        [SharePointPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermissionAttribute(System.Security.Permissions.SecurityAction.InheritanceDemand, ObjectModel = true)]
        public string Search()
        {
            // The query is composed once with placeholders and reused for every URL; only the path
            // filter changes between iterations.
            string querytext = this.ComposeFullTextQuery(true);
            string XMLresults = string.Empty;
            
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    //This is a list of search results path. It would be used to check duplicacy.
                    List<string> resultPaths = new List<string>();

                    // While firstRun is true, the index of the path column is still unknown. It
                    // becomes known on the first row that contains a field whose lower-cased name
                    // matches the path field constant.
                    bool firstRun = true;
                    // The path column index is learned from the first row and then used to read
                    // the path of every later row directly, without scanning the field names
                    // again.
                    int pathFieldIndex = 0;

                    // The declaration is written explicitly as a processing instruction, so the
                    // returned string starts with it regardless of the writer's own document
                    // handling.
                    writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                    writer.WriteStartElement("documentelement");

                    // With no settings there is nothing to query. The bare root element is
                    // returned as is and does not pass through ApplySorting.
                    if (Settings == null)
                    {
                        writer.WriteEndElement();
                        writer.Flush();
                        return sw.ToString();
                    }

                    //iterate throgh the search result URLS and perform seach one by one
                    if (Settings.SearchUrlList != null && Settings.SearchUrlList.Count > 0)
                    {
                        // Duplicate detection spans all URLs, because resultPaths is shared by
                        // every iteration of this loop.
                        foreach (string url in Settings.SearchUrlList)
                        {
                            // A failure for one URL, such as an unreachable site, is logged at the
                            // bottom of the loop and the next URL is still processed.
                            try
                            {
                                string validUrl = Utilities.TrimUrl(url) + "/";
                                if (!string.IsNullOrEmpty(validUrl))
                                {
                                    using (SPSite site = new SPSite(validUrl))
                                    {
                                        using (FullTextSqlQuery query = new FullTextSqlQuery(site))
                                        {
                                            // Single quotes in the URL are doubled so they stay
                                            // inside the quoted like pattern. The trailing % makes
                                            // this a prefix match on the item path.
                                            string pathfilterClause = " AND " + Constants.FieldNamePath + " like '" + validUrl.Replace("'", "''") + @"%'";
                                            // The four placeholders are {0} after the select list,
                                            // {1} after FROM scope, {2} after the WHERE conditions
                                            // and {3} after ORDER BY. Only {2} gets text, so the
                                            // path filter is ANDed onto the existing WHERE
                                            // conditions.
                                            string formattedQuery = string.Format(CultureInfo.InvariantCulture, querytext, string.Empty, string.Empty, pathfilterClause, string.Empty);
                                            query.QueryText = formattedQuery;
                                            query.KeywordInclusion = KeywordInclusion.AnyKeyword;
                                            query.EnableStemming = true;
                                            // Duplicate trimming by the search engine is turned
                                            // off; duplicates are removed below by comparing item
                                            // paths instead.
                                            query.TrimDuplicates = false;
                                            query.StartRow = 0;
                                            // The row limit matches the TOP value in the query
                                            // when a post count is set. Otherwise it falls back to
                                            // the default count; for example, LimitPostCount true
                                            // with PostCount 0 uses Constants.DefaultPostCount.
                                            query.RowLimit = (Settings.LimitPostCount && Settings.PostCount > 0) ? Settings.PostCount : Constants.DefaultPostCount;
                                            query.ResultTypes = ResultType.RelevantResults;
                                            ResultTableCollection results = null;
                                            try
                                            {
                                                // If execution throws, results stays null after
                                                // logging, and this URL contributes no rows.
                                                results = query.Execute();
                                            }
                                            catch (Exception exception)
                                            {
                                                TraceProvider.RegisterTraceProvider();
                                                TraceProvider.WriteTrace(exception, this.GetType());
                                                TraceProvider.UnregisterTraceProvider();
                                            }
                                            if (results != null)
                                            {
                                                // The relevant results table is disposed after all
                                                // of its rows have been read.
                                                using (ResultTable resultTable = results[ResultType.RelevantResults])
                                                {
                                                    if (resultTable != null && resultTable.TotalRows > 0)
                                                    {
                                                        while (resultTable.Read())
                                                        {
                                                            string path = string.Empty;
                                                            if (string.IsNullOrEmpty(path))
                                                            {
                                                                // On later rows the path is read at the learned
                                                                // index. An empty path or one already collected
                                                                // causes the row to be skipped before any XML is
                                                                // written for it.
                                                                if (!firstRun)
                                                                {
                                                                    path = resultTable.GetValue(pathFieldIndex) != null ? resultTable.GetValue(pathFieldIndex).ToString() : string.Empty;
                                                                    if (string.IsNullOrEmpty(path) || resultPaths.Contains(path))
                                                                    {
                                                                        continue;
                                                                    }
                                                                    else
                                                                    {
                                                                        resultPaths.Add(path);
                                                                    }
                                                                }
                                                                // Every row that reaches this point gets a result
                                                                // element. The finally block closes it even if
                                                                // writing its children fails, so the document stays
                                                                // well formed.
                                                                writer.WriteStartElement("result");
                                                                try
                                                                {
                                                                    // The author is collected while the fields are
                                                                    // written and used afterwards to look up user
                                                                    // details.
                                                                    string author = string.Empty;
                                                                    for (int i = 0; i < resultTable.FieldCount; i++)
                                                                    {
                                                                        try
                                                                        {
                                                                            // Rows with an empty field name are skipped, since
                                                                            // the name becomes an XML element name.
                                                                            string fieldName = resultTable.GetName(i);
                                                                            if (string.IsNullOrEmpty(fieldName))
                                                                            {
                                                                                continue;
                                                                            }
                                                                            // The raw value, its data type name and a ", "
                                                                            // separator are handed to the utility, which turns
                                                                            // the value into the text written to the element.
                                                                            string valueToWrite = Utilities.ParseValueFromStringArrayObjectToString(resultTable.GetValue(i),resultTable.GetDataTypeName(i),", ");
                                                                            string fieldNameLowerInvariant = fieldName.ToLowerInvariant();
                                                                            // On the first row the path column is located here.
                                                                            // Its index and value are recorded, so the first row
                                                                            // is never checked for duplicates but still blocks
                                                                            // later copies of itself.
                                                                            if (firstRun)
                                                                            {
                                                                                if (fieldNameLowerInvariant.Equals(Constants.FieldNamePath))
                                                                                {
                                                                                    pathFieldIndex = i;
                                                                                    resultPaths.Add(valueToWrite);
                                                                                    path = valueToWrite;
                                                                                    firstRun = false;
                                                                                }
                                                                            }
                                                                            // Only leading and trailing newline characters are
                                                                            // removed; inner line breaks and other whitespace
                                                                            // are kept.
                                                                            valueToWrite = valueToWrite.Trim("\n".ToCharArray());
                                                                            if (fieldName.Equals(Constants.FieldNameBody, StringComparison.OrdinalIgnoreCase))
                                                                            {
                                                                                // The body is cut to the summary length only when
                                                                                // summaries are shown. For example, with
                                                                                // SummaryCharacterCount 200, a 350-character body is
                                                                                // written as its first 200 characters, and a
                                                                                // 150-character body is written unchanged.
                                                                                if (Settings.ShowSummary)
                                                                                {
                                                                                    if (valueToWrite.Length > Settings.SummaryCharacterCount)
                                                                                    {
                                                                                        valueToWrite = valueToWrite.Substring(0, Settings.SummaryCharacterCount);
                                                                                    }
                                                                                }
                                                                            }
                                                                            // Element names are the lower-cased field names, so
                                                                            // the sorting XSLT and later consumers must refer to
                                                                            // fields in lower case.
                                                                            writer.WriteStartElement(fieldNameLowerInvariant);
                                                                            writer.WriteValue(valueToWrite);
                                                                            writer.WriteEndElement();

                                                                            // Only the field chosen for sorting gets the extra
                                                                            // element. The comparison is case-insensitive
                                                                            // because both sides are lower-cased.
                                                                            if (fieldNameLowerInvariant.Equals(Settings.SortField.ToLowerInvariant()))
                                                                            {
                                                                                //if the SortField is Date data type, then it would 
                                                                                //be sorted using the Ticks value which is passed as part of an alternative field.

                                                                                //Add an extra field with "Ticks" value as part of field name.
                                                                                //Use this extra field to compare date. Consider this when sorting with numeric and string values. Make sure that they dont interfere each other.
                                                                                //when application is getting the value. Please do ignore the fields with suffix as these will be used only in sorting.
                                                                                
                                                                                if (Settings.SortFieldDataType == FieldDataType.Date)
                                                                                {
                                                                                    if (resultTable.GetValue(i) != null)
                                                                                    {
                                                                                        // The ticks count gives the XSLT a plain number to
                                                                                        // sort dates by. For example, a later date always
                                                                                        // has a larger ticks value than an earlier one.
                                                                                        DateTime fieldValueToDateTime = (DateTime)resultTable.GetValue(i);
                                                                                        writer.WriteStartElement(fieldNameLowerInvariant + Constants.AlternativeDateFieldSufix);
                                                                                        writer.WriteValue(fieldValueToDateTime.Ticks);
                                                                                        writer.WriteEndElement();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A missing date is written as 0 ticks, so such rows
                                                                                        // sort before every real date in ascending order.
                                                                                        writer.WriteStartElement(fieldNameLowerInvariant + Constants.AlternativeDateFieldSufix);
                                                                                        writer.WriteValue(0);
                                                                                        writer.WriteEndElement();

                                                                                    }
                                                                                }

                                                                            }
                                                                            // Matching is done on the lower-cased name, so the
                                                                            // author field is found regardless of the case used
                                                                            // by the search result.
                                                                            if (fieldNameLowerInvariant.Equals(Constants.FieldNameAuthor))
                                                                            {
                                                                                author = valueToWrite;
                                                                            }

                                                                        }
                                                                        catch (Exception Ex)
                                                                        {
                                                                            // A failure on one field is logged and the loop
                                                                            // moves on to the next field, so a single bad value
                                                                            // does not drop the whole row.
                                                                            TraceProvider.RegisterTraceProvider();
                                                                            TraceProvider.WriteTrace(Ex, this.GetType());
                                                                            TraceProvider.UnregisterTraceProvider();
                                                                        }
                                                                    }
                                                                    //writing author info
                                                                    using (SPSite authorSite = new SPSite(path))
                                                                    {
                                                                        // The site is opened at the item's own path, so the
                                                                        // user lookup runs in the web that contains the
                                                                        // post.
                                                                        using (SPWeb authorWeb = authorSite.OpenWeb())
                                                                        {
                                                                            // Each returned key becomes an element name inside
                                                                            // the current result element, next to the field
                                                                            // elements.
                                                                            Dictionary<string, string> authorInfo = UserInformationList.GetUserInfo(authorWeb, author);
                                                                            if (authorInfo != null && authorInfo.Count > 0)
                                                                            {
                                                                                foreach (string key in authorInfo.Keys)
                                                                                {
                                                                                    writer.WriteStartElement(key);
                                                                                    // A failed write of one value is ignored, and the
                                                                                    // finally block still closes that element to keep
                                                                                    // the XML balanced.
                                                                                    try
                                                                                    {
                                                                                        writer.WriteValue(authorInfo[key] == null ? string.Empty : authorInfo[key]);
                                                                                    }
                                                                                    catch { }
                                                                                    finally
                                                                                    {
                                                                                        writer.WriteEndElement();
                                                                                    }
                                                                                }
                                                                                // When the user's ID is known, a link to the user
                                                                                // display page of the post's web is added. For
                                                                                // example, ID 7 gives the web URL followed by
                                                                                // /_layouts/userdisp.aspx?ID=7.
                                                                                if (authorInfo.ContainsKey(Constants.UserInfoListColumnID))
                                                                                {
                                                                                    string authorMySiteUrl = authorWeb.Url + "/_layouts/userdisp.aspx?ID=" + authorInfo[Constants.UserInfoListColumnID];
                                                                                    writer.WriteStartElement(Constants.UserInfoListColumnMySiteUrl);
                                                                                    writer.WriteValue(authorMySiteUrl);
                                                                                    writer.WriteEndElement();
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception Ex)
                                                                {
                                                                    // A failure while writing fields or author data is
                                                                    // logged. The partly written result element is still
                                                                    // closed by the finally block below.
                                                                    TraceProvider.RegisterTraceProvider();
                                                                    TraceProvider.WriteTrace(Ex, this.GetType());
                                                                    TraceProvider.UnregisterTraceProvider();
                                                                }
                                                                finally
                                                                {
                                                                    writer.WriteEndElement();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                pathFieldIndex++;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logging here covers failures for the whole URL, such as opening
                                // the site or creating the query.
                                TraceProvider.RegisterTraceProvider();
                                TraceProvider.WriteTrace(ex, this.GetType());
                                TraceProvider.UnregisterTraceProvider();
                            }
                        }
                    }
                    // This closes the documentelement root, completing the merged result document
                    // before it is read from the StringWriter.
                    writer.WriteEndElement();
                    XMLresults = sw.ToString();
                }
            }
            // The XML is sorted and trimmed by the XSLT. If the XSLT file is empty or missing,
            // ApplySorting returns an empty string instead of the unsorted XML.
            return ApplySorting(XMLresults);
        }

        /// <summary>
        /// COmposes the T-Sql script to perform the search.
        /// </summary>
        /// <param name="includeClausePlaceholders"></param>
        /// <returns></returns>
        private string ComposeFullTextQuery(bool includeClausePlaceholders)
        {
            // The caller formats this result with string.Format, so an empty return yields an
            // empty query.
            if (Settings == null)
            {
                return string.Empty;
            }
            StringBuilder queryBuilder = new StringBuilder();
            int index = 0;

            // The select list starts with a space and uses commas after that. For example, default
            // fields a and b with summaries on give "SELECT a,b,body", and adding a post count of
            // 10 gives "SELECT TOP 10 a,b,body".
            queryBuilder.Append("SELECT");
            if (Settings.LimitPostCount && Settings.PostCount > 0)
            {
                queryBuilder.Append(" TOP ").Append(Settings.PostCount);
            }
            char seperator = ' ';
            foreach (string field in Constants.DefaultFields)
            {
                queryBuilder.Append(seperator).Append(field);
                // The separator becomes a comma after the first appended field, so optional fields
                // still get a leading space if the default field list is empty.
                if (seperator == ' ')
                {
                    seperator = ',';
                }
            }

            if (Settings.ShowSummary)
            {
                queryBuilder.Append(seperator).Append(Constants.FieldNameBody);
                if (seperator == ' ')
                {
                    seperator = ',';
                }
            }

            if (Settings.ShowCategory)
            {
                queryBuilder.Append(seperator).Append(Constants.FieldNameCategory);
                if (seperator == ' ')
                {
                    seperator = ',';
                }
            }

            // Each placeholder takes the next index, so the four slots are always numbered {0} to
            // {3} in the order they are appended.
            if (includeClausePlaceholders)
            {
                queryBuilder.Append(" {").Append(index++).Append("} ");
            }

            queryBuilder.Append(" FROM ").Append(Scope);

            if (includeClausePlaceholders)
            {
                queryBuilder.Append(" {").Append(index++).Append("} ");
            }
            //append new value to filter blogs
            queryBuilder.Append(" WHERE ");

            // The content type condition always comes first, so every later condition can be
            // joined with a leading AND.
            GetContentTypeWhereClausePart(queryBuilder);

            // When welcome posts are hidden, the title conditions for all locales are ANDed on.
            if (!Settings.ShowWelcomePost)
            {
                queryBuilder.Append(" AND ");
                GetWelcomePostWhereClausePart(queryBuilder);
            }

            // Categories are ORed inside one parenthesised group. For example, filters A and B'x
            // give " AND (category='A' OR category='B''x')", with the quote doubled.
            if (!string.IsNullOrEmpty(Settings.CategoryFilters))
            {
                queryBuilder.Append(" AND (");
                bool firstCategory = true;
                foreach (string category in Settings.CategoryFilterList)
                {
                    if (firstCategory)
                    {
                        queryBuilder.Append(Constants.FieldNameCategory).Append("='")
                        .Append(category == null ? null : category.Replace("'", "''")).Append("'");
                        firstCategory = false;
                    }
                    else
                    {
                        queryBuilder.Append(" OR ").Append(Constants.FieldNameCategory).Append("='")
                            .Append(category == null ? null : category.Replace("'", "''")).Append("'");
                    }
                }
                queryBuilder.Append(")");
            }

            if (includeClausePlaceholders)
            {
                queryBuilder.Append(" {").Append(index++).Append("} ");
            }


            // The same sort field and direction are passed to the XSLT by ApplySorting, which
            // reorders the merged results after all URLs are combined.
            if (!string.IsNullOrEmpty(Settings.SortField))
            {
                queryBuilder.Append(" ORDER BY ").Append(Settings.SortField);
                if (Settings.SortOrder == SortOrder.Descending)
                {
                    queryBuilder.Append(" DESC");
                }
            }
            if (includeClausePlaceholders)
            {
                queryBuilder.Append(" {").Append(index++).Append("} ");
            }
            return queryBuilder.ToString();
        }

        /// <summary>
        /// This method invokes the xslt transformations saved in the disk to apply sorting.
        /// </summary>
        /// <param name="xmlData">The xml results of the search processed.</param>
        /// <returns>The xml results after applying sort transformation</returns>
        private string ApplySorting(string xmlData)
        {
            // The XSLT is read from disk on every call, using the relative path held in the
            // constants.
            string xsltContent = FileIO.ReadFileContent(Constants.SortAndTrimResultsXsltRelativePath);
            string transformedXml = string.Empty;
            // Both inputs must be non-empty for a transform to run; otherwise an empty string is
            // returned.
            if (!string.IsNullOrEmpty(xmlData) && !string.IsNullOrEmpty(xsltContent))
            {
                // The transform arguments are built from the same settings that shaped the query,
                // such as the sort field and its data type.
                XsltArgumentList xsltArgs = XsltTransformation.CreateXsltArgumentListForSorting(Settings);
                transformedXml = XsltTransformation.GetTransformedHtml(xmlData, xsltContent, xsltArgs);
            }
            return transformedXml;

        }

        /// <summary>
        /// Filter the blogs based on the selected language pack..
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        private static string GetContentTypeWhereClausePart(StringBuilder whereClause)
        {
            // The condition always starts with the content type name for locale 1033. Names for
            // the language packs are then ORed on, for example "(contenttype = 'Post' OR
            // contenttype = 'Article' )".
            whereClause.Append(" (contenttype = '")
                           .Append(Utilities.GetLocalizedString("BlogRoll_PostContentTypeName", 1033u)).
                           Append("' ");
            // Reading the farm's solutions runs with elevated privileges, so the current user's
            // rights do not limit which language packs are found.
            try
            {
                SPSecurity.RunWithElevatedPrivileges(delegate
                {
                    // The solution is looked up by its fixed ID in the local farm; a null result
                    // leaves only the 1033 condition.
                    SPSolution solution = SPFarm.Local.Solutions[new Guid(Constants.SolutionId)];
                    if (solution != null && solution.LanguagePacks != null && solution.LanguagePacks.Count > 0)
                    {
                        foreach (SPSolutionLanguagePack languagePack in solution.LanguagePacks)
                        {
                            // Packs with locale ID 0 are skipped, as are locales whose resource
                            // lookup returns an empty name.
                            if (languagePack.LocaleId != 0)
                            {
                                string postsContentTypeName = Utilities.GetLocalizedString("BlogRoll_PostContentTypeName", languagePack.LocaleId);
                                if (!string.IsNullOrEmpty(postsContentTypeName))
                                {
                                    whereClause.Append(" OR contenttype = '")
                                       .Append(postsContentTypeName).Append("' ");
                                }
                            }
                        }
                    }
                });

            }
            catch (Exception exception)
            {
                //NOTE: this would fail with list throttling.
                TraceProvider.RegisterTraceProvider();
                // After a logged failure the clause is still closed below, so the query keeps
                // balanced parentheses with only the conditions added before the failure.
                TraceProvider.WriteTrace(exception, typeof(SearchProcessor));
                TraceProvider.UnregisterTraceProvider();
            }
            whereClause.Append(")");

            // The caller ignores this return value and keeps using the shared builder directly.
            return whereClause.ToString();

        }
        /// <summary>
        /// This method filters the welcome blog using the resource files.
        /// </summary>
        /// <param name="whereClause"></param>
        /// <returns></returns>
        private static string GetWelcomePostWhereClausePart(StringBuilder whereClause)
        {
            // Unlike the content type clause, the titles are ANDed: a post is excluded if its
            // title equals the welcome title for locale 1033 or for any language pack.
            whereClause.Append(" (").Append(Constants.FieldNameTitle).Append(" != '")
                    .Append(Utilities.GetLocalizedString("Config_WelcomeBlogTitle", 1033u)).
                    Append("' ");
            try
            {
                // Language packs are enumerated with elevated privileges, the same way as in the
                // content type clause.
                SPSecurity.RunWithElevatedPrivileges(delegate
                {
                    SPSolution solution = SPFarm.Local.Solutions[new Guid(Constants.SolutionId)];
                    if (solution != null && solution.LanguagePacks != null && solution.LanguagePacks.Count > 0)
                    {
                        foreach (SPSolutionLanguagePack languagePack in solution.LanguagePacks)
                        {
                            if (languagePack.LocaleId != 0)
                            {
                                // Each locale with a non-empty welcome title adds one more !=
                                // condition inside the group.
                                string welcomePostTitle = Utilities.GetLocalizedString("Config_WelcomeBlogTitle", languagePack.LocaleId);
                                if (!string.IsNullOrEmpty(welcomePostTitle))
                                {
                                    whereClause.Append(" AND ").Append(Constants.FieldNameTitle).Append(" != '")
                                    .Append(welcomePostTitle).Append("' ");

                                }
                            }
                        }
                    }
                });

            }
            catch (Exception exception)
            {
                //NOTE: this would fail with list throttling.
                TraceProvider.RegisterTraceProvider();
                // On failure the clause keeps the conditions added so far, and the closing
                // parenthesis below is still appended.
                TraceProvider.WriteTrace(exception, typeof(SearchProcessor));
                TraceProvider.UnregisterTraceProvider();
            }
            // The closing parenthesis ends the group opened at the start of this method, keeping
            // the WHERE clause balanced.
            whereClause.Append(")");

            return whereClause.ToString();

        }
    }
}
