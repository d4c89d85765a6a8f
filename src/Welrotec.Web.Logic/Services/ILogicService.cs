/*
 * Base contract for logic services: each one is disposable and reports a ServiceType.
 */
using System;

namespace Welrotec.Web.Logic.Services
{
	public interface ILogicService : IDisposable
	{
		Type ServiceType { get; }
	}
}
