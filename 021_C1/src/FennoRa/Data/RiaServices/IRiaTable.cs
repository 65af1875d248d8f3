/*
 * A repairable table that also exposes a sequence of included properties.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel.DomainServices.Client;
using C1.Data.ClientDb;

namespace FennoRa.Data.RiaServices
{
	internal interface IRiaTable : IRepairable
	{
		IEnumerable<IncludedProperty> IncludedProperties { get; }
	}
}
