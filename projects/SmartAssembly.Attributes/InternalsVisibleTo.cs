// The marker attributes and ElveRaLinqAssemblyInfo/ElveRaLinqInfo/Beta are internal; the LiveLinq and
// client data assembly (parts 033 + 021) uses them from here instead of building its own copies.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FennoRa.Data.Entity")]
