// Namespaces that the client data files import in `using` lines and that hold none of the types
// built here (the last three are namespaces of outside libraries that the stand-ins leave empty);
// declaring them lets those lines compile.
namespace C1.Data.ClientDb.Events { }
namespace C1.Data.ClientDb.Sql { }
namespace C1.Data.DataSource.ACL { }
namespace SmartAssembly.Serialization { }
namespace System.ServiceModel.DomainServices.Client.ApplicationServices { }
namespace System.Windows.Controls.DomainServices { }
