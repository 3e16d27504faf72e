/*
 * Holds an application's name and version as two settable strings, with no validation or defaults.
 */
using System;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public class Application
  {
    public string Name { get; set; }
    public string Version { get; set; }
  }
}
