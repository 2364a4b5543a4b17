/*
 * Account as listed by GetUsers or fetched by GetHunter, bound by property name.
 */
using System;

namespace Velveno.Identity.Api.Client
{
  public class UserAccount
  {
    public string Login { get; set; }

    public int Id { get; set; }

    public DateTime BirthDay { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }
  }
}
