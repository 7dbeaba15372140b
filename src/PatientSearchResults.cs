/*
 * Holds one patient search row; DateOfBirth is nullable, so a row may lack it.
 */
using System;

namespace Encore.DataContainers
{
    public class PatientSearchResults
    {
        public string PatientId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime? DateOfBirth { get; set; }
    }
}
