/*
 * Checks the Dynamic query helpers. Sort and filter strings written with grid names must come back
 * with each field's expression in their place. Projected rows must be copied into
 * PatientSearchResults through the column-name map. Every test builds new fields through Fields(),
 * and the shared Mappings table is only read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dynamic;
using Xunit;

namespace GridExtension.Tests
{
    public class QueryUtilitiesTests
    {
        /// <summary>
        /// Age carries a second, comma-separated sort text, which the sort tests expect to replace
        /// the whole order clause.
        /// </summary>
        private static SortedDictionary<string, Field> Fields()
        {
            return new SortedDictionary<string, Field>
            {
                { "Name", new Field("p.Name") },
                { "LastName", new Field("p.LastName") },
                { "Age", new Field("p.Age", "p.BirthYear ASC, p.BirthMonth ASC") }
            };
        }

        [Fact]
        public void SetOrderByFields_MapsNameToSort()
        {
            Assert.Equal("p.LastName DESC", QueryUtilities.SetOrderByFields("LastName DESC", Fields()));
        }

        [Fact]
        public void SetOrderByFields_MapsWholeNamesOnly()
        {
            // Name is part of LastName, so a plain text replace would break LastName; the expected
            // output keeps each whole name apart.
            Assert.Equal("p.Name ASC, p.LastName DESC", QueryUtilities.SetOrderByFields("Name ASC, LastName DESC", Fields()));
        }

        [Fact]
        public void SetOrderByFields_SortWithCommasReplacesWholeText()
        {
            Assert.Equal("p.BirthYear ASC, p.BirthMonth ASC", QueryUtilities.SetOrderByFields("Age ASC", Fields()));
            // With DESC, the direction is expected on each part of Age's sort text, so both ASC
            // become DESC.
            Assert.Equal("p.BirthYear DESC, p.BirthMonth DESC", QueryUtilities.SetOrderByFields("Age DESC", Fields()));
        }

        [Fact]
        public void SetOrderByFields_LeavesUnknownName()
        {
            // Town has no entry, so the text is expected back unchanged.
            Assert.Equal("Town ASC", QueryUtilities.SetOrderByFields("Town ASC", Fields()));
        }

        [Fact]
        public void SetFilterFields_MapsNameToFilter()
        {
            Assert.Equal("(p.LastName = @0)", QueryUtilities.SetFilterFields("(LastName = @0)", Fields()));
        }

        [Fact]
        public void SetFilterFields_ReplacesTrailingFormAndKeepsBlankText()
        {
            // The name may also follow the operator, and a string of only blanks is expected back
            // as it was.
            Assert.Equal("(@0 = p.LastName)", QueryUtilities.SetFilterFields("(@0 = LastName)", Fields()));
            Assert.Equal("  ", QueryUtilities.SetFilterFields("  ", Fields()));
        }

        private static readonly Dictionary<string, string> Mappings = new Dictionary<string, string>
        {
            { "Id", "PatientId" },
            { "First", "FirstName" },
            { "Last", "LastName" },
            { "Born", "DateOfBirth" }
        };

        [Fact]
        public void SetPatientSearchResults_CopiesRowsThroughMappings()
        {
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            // The second row's Date is null, to check that a missing date stays null in the
            // result.
            var rows = new[]
            {
                new { Key = ids[0], Given = "Ann", Family = "Lee", Date = (DateTime?)new DateTime(1980, 5, 1) },
                new { Key = ids[1], Given = "Bob", Family = "Ray", Date = (DateTime?)null }
            }.AsQueryable();

            var results = QueryUtilities.SetPatientSearchResults(rows, Mappings, new List<string> { "Id", "First", "Last", "Born" });

            Assert.Equal(2, results.Count);
            // The Guid key is expected in its ToString form, since PatientId is a string.
            Assert.Equal(ids[0].ToString(), results[0].PatientId);
            Assert.Equal("Ann", results[0].FirstName);
            Assert.Equal("Lee", results[0].LastName);
            Assert.Equal(new DateTime(1980, 5, 1), results[0].DateOfBirth);
            Assert.Equal(ids[1].ToString(), results[1].PatientId);
            Assert.Equal("Ray", results[1].LastName);
            Assert.Null(results[1].DateOfBirth);
        }

        [Fact]
        public void SetPatientSearchResults_ThrowsForUnmappedColumn()
        {
            var rows = new[] { new { Given = "Ann" } }.AsQueryable();

            // Town is not a key of Mappings, so the call is expected to throw rather than skip
            // that column.
            Assert.Throws<KeyNotFoundException>(() => QueryUtilities.SetPatientSearchResults(rows, Mappings, new List<string> { "Town" }));
        }
    }
}
