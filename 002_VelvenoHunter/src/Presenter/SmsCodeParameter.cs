/*
 * Carries a login, birthday and token as one mutable object, without validation.
 */
using System;

namespace Velveno.Hunter.Presenter;

public class SmsCodeParameter {
  public string Login { get; set; }
  public DateTime Birthday { get; set; }
  public string Token { get; set; }

  public SmsCodeParameter() {
  }
}
