/*
 * Declares the Beta class, which holds only a fixed expiration date.
 */
using System;
using C1.LiveLinq;

[DoNotPruneType]
[DoNotObfuscateType]
class Beta
{
  static readonly DateTime _expirationDate = new DateTime(2011, 12, 15);
  internal Beta() { }
}
