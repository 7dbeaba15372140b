/*
 * Shows the Dynamic query helpers at work. It rewrites a sort string and a filter string, which
 * use grid names, into the field expressions and prints both. It then projects an in-memory array
 * and copies each row into a result object through a map of column names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dynamic;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            var fields = new SortedDictionary<string, Field>
            {
                { "FirstName", new Field("p.FirstName") },
                { "LastName", new Field("p.LastName") }
            };

            Console.WriteLine(QueryUtilities.SetOrderByFields("LastName DESC", fields));
            Console.WriteLine(QueryUtilities.SetFilterFields("(LastName = @0)", fields));

            var patients = new[]
            {
                new { Id = Guid.NewGuid(), First = "Ann", Last = "Lee", Born = new DateTime(1980, 5, 1) },
                new { Id = Guid.NewGuid(), First = "Bob", Last = "Ray", Born = new DateTime(1975, 11, 23) }
            };
            // The projection keeps the source property names (Id, First, Last, Born), so they
            // match the keys of mappings below.
            var query = patients.AsQueryable().Select(p => new { p.Id, p.First, p.Last, p.Born });
            var mappings = new Dictionary<string, string>
            {
                { "Id", "PatientId" },
                { "First", "FirstName" },
                { "Last", "LastName" },
                { "Born", "DateOfBirth" }
            };

            // Each listed column must be a key of mappings; the tests expect a
            // KeyNotFoundException for one that is not.
            foreach (var row in QueryUtilities.SetPatientSearchResults(query, mappings, new List<string> { "Id", "First", "Last", "Born" }))
            {
                // A null DateOfBirth prints as an empty string, because a null format argument is
                // written as empty.
                Console.WriteLine("{0} {1} {2} {3:yyyy-MM-dd}", row.PatientId, row.FirstName, row.LastName, row.DateOfBirth);
            }
        }
    }
}
