/*
 * JSON body for account creation, where controllers leave BirthDay at its default.
 */
using System;

namespace Velveno.Identity.Api.Client
{
  public class CreateUser
  {
    public string Login { get; set; }

    public DateTime BirthDay { get; set; }

    public string Password { get; set; }

    public string Phone { get; set; }
  }
}
