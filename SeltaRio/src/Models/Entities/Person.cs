/*
 * Groups a person's first name, last name, company and email, each held as a StringField rather
 * than a plain string.
 */
using SeltaRio.Models.Classes;

namespace SeltaRio.Models.Entities
{
    public class Person
    {
        public StringField FirstName { get; set; }
        public StringField LastName { get; set; }
        public StringField CompanyName { get; set; }
        public StringField Email { get; set; }
    }
}
