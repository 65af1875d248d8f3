/*
 * Entity tracking states as separate bit flags, so several states can be combined and tested as
 * one mask.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using C1.Data.ClientViews;
using SmartAssembly.Attributes;

namespace C1.Data.ClientDb
{
#pragma warning disable 0649

	[Flags]
	internal enum EntityState
	{
		Detached = 1,
		Unchanged = 2,
		Added = 4,
		Deleted = 8,
		Modified = 0x10
	}
}
