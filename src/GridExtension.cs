/*
 * Rewrites grid column names in sort and filter strings into the expressions held in a
 * caller-supplied map of names to Field values, and copies query rows into PatientSearchResults
 * objects. The order and filter methods work only on text. SetPatientSearchResults uses reflection
 * to read each row's properties, pairs them by position with the visible column names, and writes
 * them to the mapped target properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Encore.DataContainers;
using System.Text.RegularExpressions;
using System.Collections;

namespace Dynamic
{
    /// <summary>
    /// Holds the text that stands in for a column name, one for filters and one for sorting; the
    /// one-argument constructor uses the same text for both.
    /// </summary>
    public struct Field
    {
        public string Filter { get; set; }

        public string Sort { get; set; }

        public Field(string filter, string sort) : this()
        {
            Filter = filter;
            Sort = sort;
        }

        public Field(string field)
            : this()
        {
            Filter = field;
            Sort = field;
        }
    }



    public static class QueryUtilities
    {
        public static string SetOrderByFields(string orders, SortedDictionary<string, Field> fieldSet)
        {
            string ordersString = orders;

            // Captures words followed by a space, so "Name ASC" yields "Name". A bare name at the
            // end of the string, with no trailing space, is not captured.
            Regex r = new Regex("([0-9a-zA-Z]+) ");
            MatchCollection col = r.Matches(orders);

            if (col.Count > 0)
            {
                foreach (Match match in col)
                {
                    if (fieldSet.Keys.Contains(match.Groups[1].Value))
                    {
                        var field = fieldSet[match.Groups[1].Value];
                        string fieldSort = field.Sort;

                        // A Sort text containing a comma replaces the whole order string rather
                        // than just the matched word. If the original order contained " DESC",
                        // every ASC in it becomes DESC: Sort "Last ASC, First ASC" with "Name
                        // DESC" gives "Last DESC, First DESC".
                        if (fieldSort.Contains(","))
                        {
                            if (ordersString.Contains(" DESC"))
                            {
                                fieldSort = fieldSort.Replace("ASC", "DESC");
                            }

                            ordersString = fieldSort;
                        }
                        else {
                            // The column name is matched only as a whole word, so it is not
                            // replaced inside longer names.
                            Regex r1 = new Regex(@"\b" + match.Groups[1].Value + @"\b");
                            ordersString = r1.Replace(ordersString, fieldSet[match.Groups[1].Value].Sort);
                        }
                    }
                }
            }

            return ordersString;
        }

        public static string SetFilterFields(string filters, SortedDictionary<string, Field> fieldSet)
        {

            // Trim throws on null input; whitespace-only input is returned unchanged.
            if (!String.IsNullOrEmpty(filters.Trim()))
            {
                var filtersString = filters;
                foreach (var field in fieldSet)
                {
                    if (filtersString.Contains(field.Key))
                    {
                        // Only names with "(" before and a space after, or a space before and ")"
                        // after, are replaced, so "(Name = 'x')" becomes "(PatientName = 'x')"
                        // when Name maps to PatientName.
                        var prefix = "({0} ";
                        var suffix = " {0})";
                        filtersString = filtersString.Replace(String.Format(prefix, field.Key), String.Format(prefix, field.Value.Filter));
                        filtersString = filtersString.Replace(String.Format(suffix, field.Key), String.Format(suffix, field.Value.Filter));
                    }
                }
                filters = filtersString;
            }

            return filters;
        }

        public static List<PatientSearchResults> SetPatientSearchResults(IQueryable input, IDictionary<string, string> mappings, IList<string> visibleColumns)
        {
            Type type = input.ElementType;
            PropertyInfo[] queryProperties = type.GetProperties();
            PropertyInfo[] returnProperties = typeof(PatientSearchResults).GetProperties();

            List<PatientSearchResults> list = new List<PatientSearchResults>();

            foreach (var selected in input)
            {
                PatientSearchResults returnClass = new PatientSearchResults();

                // Property i is paired with visibleColumns[i], so the element type's properties
                // must line up with the visible columns. ElementAt, the mappings indexer or First
                // throw if a column, mapping or target property is missing.
                for (int i = 0; i < queryProperties.Length; i++)
                {
                    PropertyInfo queryPropInfo = queryProperties[i];

                    var visibleName = visibleColumns.ElementAt(i);

                    string mappedFieldName = mappings[visibleName];
                    PropertyInfo returnPropInfo = returnProperties.Where(x => x.Name == mappedFieldName).First();

                    //Special case for a GUID
                    if (queryPropInfo.GetValue(selected, null) != null && queryPropInfo.GetValue(selected, null).GetType().ToString() == "System.Guid")
                    {
                        returnPropInfo.SetValue(returnClass, queryPropInfo.GetValue(selected, null).ToString(), null);
                    }
                    else 
                    {
                        returnPropInfo.SetValue(returnClass, queryPropInfo.GetValue(selected, null), null);
                    }


                }

                list.Add(returnClass);
            }

            return list;
        }
    }

}
