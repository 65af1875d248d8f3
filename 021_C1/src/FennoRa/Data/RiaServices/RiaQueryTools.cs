/*
 * Callback for a finished client query; it receives the completed result, any error, and whether
 * the query was canceled.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.ServiceModel.DomainServices.Client;
using System.ServiceModel.DomainServices.Client.ApplicationServices;
using C1.Data.ClientDb;
using C1.LiveLinq;
using SmartAssembly.Attributes;

namespace FennoRa.Data.RiaServices
{
	internal delegate void RiaClientQueryCallback(QueryCompletedResult result, Exception error, bool isCanceled);
}
