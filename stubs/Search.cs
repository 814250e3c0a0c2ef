// Stand-in for SharePoint Search (Microsoft.Office.Server.Search.Query): evaluates the
// full-text SQL that its callers compose against the farm file's search index.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SharePoint;

namespace Microsoft.Office.Server.Search.Query
{
    public enum KeywordInclusion
    {
        AnyKeyword
    }

    public enum ResultType
    {
        RelevantResults
    }

    public class FullTextSqlQuery : IDisposable
    {
        private static readonly Regex Sql = new Regex(
            @"^\s*SELECT\s+(?:TOP\s+(?<top>\d+)\s+)?(?<fields>.+?)\s+FROM\s+\S+\s*(?:WHERE\s+(?<where>.+?))?\s*(?:ORDER\s+BY\s+(?<order>\w+(?:\s+DESC)?))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The site is ignored here, and KeywordInclusion, EnableStemming and TrimDuplicates are
        /// stored but have no effect on Execute, unlike in SharePoint Search.
        /// </summary>
        public FullTextSqlQuery(SPSite site)
        {
        }

        public string QueryText { get; set; }

        public KeywordInclusion KeywordInclusion { get; set; }

        public bool EnableStemming { get; set; }

        public bool TrimDuplicates { get; set; }

        public int StartRow { get; set; }

        public int RowLimit { get; set; }

        public ResultType ResultTypes { get; set; }

        /// <summary>SELECT [TOP n] fields FROM scope() [WHERE ...] [ORDER BY field [DESC]].</summary>
        public ResultTableCollection Execute()
        {
            Match match = Sql.Match(QueryText);
            if (!match.Success)
                throw new InvalidOperationException("Your query is malformed: " + QueryText);

            // The search SQL's operators in DataTable's expression syntax, string literals left as they are.
            string where = string.Concat(Regex.Split(match.Groups["where"].Value, "('(?:[^']|'')*')")
                .Select(part => part.StartsWith("'", StringComparison.Ordinal) ? part : part.Replace("!=", "<>")));
            DataTable index = FarmFile.Table("SearchIndex");
            // The WHERE clause is evaluated by DataTable.Select, so full-text predicates such as
            // CONTAINS or FREETEXT are not handled as SharePoint Search handles them.
            DataRow[] rows = index.Select(where, match.Groups["order"].Value);

            int limit = RowLimit;
            if (match.Groups["top"].Success)
                limit = Math.Min(limit, int.Parse(match.Groups["top"].Value));
            List<DataColumn> fields = match.Groups["fields"].Value.Split(',').Select(field => index.Columns[field.Trim()]).ToList();
            return new ResultTableCollection(new ResultTable(fields, rows.Skip(StartRow).Take(limit).ToList(), rows.Length));
        }

        public void Dispose()
        {
        }
    }

    public class ResultTableCollection
    {
        private readonly ResultTable _relevantResults;

        internal ResultTableCollection(ResultTable relevantResults)
        {
            _relevantResults = relevantResults;
        }

        public ResultTable this[ResultType resultType]
        {
            get { return resultType == ResultType.RelevantResults ? _relevantResults : null; }
        }
    }

    /// <summary>The selected fields of the matching rows, read one row at a time.</summary>
    public class ResultTable : IDisposable
    {
        private readonly List<DataColumn> _fields;
        private readonly List<DataRow> _rows;
        private int _current = -1;

        internal ResultTable(List<DataColumn> fields, List<DataRow> rows, int totalRows)
        {
            _fields = fields;
            _rows = rows;
            TotalRows = totalRows;
        }

        public int TotalRows { get; private set; }

        public int FieldCount { get { return _fields.Count; } }

        public bool Read()
        {
            return ++_current < _rows.Count;
        }

        public object GetValue(int ordinal)
        {
            object value = _rows[_current][_fields[ordinal]];
            return value == DBNull.Value ? null : value;
        }

        public string GetName(int ordinal)
        {
            return _fields[ordinal].ColumnName;
        }

        public string GetDataTypeName(int ordinal)
        {
            return _fields[ordinal].DataType.FullName;
        }

        public void Dispose()
        {
        }
    }
}
