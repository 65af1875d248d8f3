/*
 * Looks up the client entity type that describes a given CLR type.
 */
using C1.Data.ClientDb.Metadata;
using System;

namespace C1.Data.ClientDb.Metadata
{
	internal interface IClientMetadataWorkspace
	{
		ClientEntityType GetEntityType(Type clrType);
	}
}
