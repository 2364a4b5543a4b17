/*
 * Account returned by Create or CreateController, bound from JSON by property name.
 */
using System;

namespace Velveno.Identity.Api.Client
{
    public class CreatedUser
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool IsAlreadyCreated { get; set; }

        public DateTime BirthDay { get; set; }

        public string Login { get; set; }
    }
}
